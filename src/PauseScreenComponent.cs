/*
 * Shows a pause menu as a half-dark overlay with a header image and three buttons, and turns
 * button presses into public flags. Initialize lays the buttons out at 40, 60 and 80 percent of
 * the viewport height and must run before Update or DrawMenu; LoadContent loads the header. While
 * Show is true, Update updates the buttons and copies each JustPressed into Resume, Restart and
 * Title for the owner to read. Drawing goes through DrawMenu, which the owner calls while the
 * shared SpriteBatch is between Begin and End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
    class PauseScreenComponent : DrawableGameComponent
    {
        Texture2D header, pixel;
        ButtonComponent resume, restart, title;
        SpriteBatch spriteBatch;
        /// <summary>
        /// These flags are only rewritten while Show is true, so after the menu is hidden they keep
        /// the last values set.
        /// </summary>
        public bool Resume, Restart, Title;
        public bool Show = false;
        int w, h;

        public PauseScreenComponent(Game game)
            : base(game)
        { }

        public override void Initialize()
        {
            w = Game.GraphicsDevice.Viewport.Width;
            h = Game.GraphicsDevice.Viewport.Height;
            pixel = Game.Content.Load<Texture2D>("pixel");
            resume = new ButtonComponent(Game, "resumebutton", w / 2, (int)(h * 0.4f));
            // Buttons scale with viewport height against a 720-pixel reference, e.g. a 1080-high
            // viewport gives scale 1.5.
            resume.Scale = ScreenUnitY(1);
            resume.Initialize();
            restart = new ButtonComponent(Game, "restartbutton", w / 2, (int)(h * 0.6f));
            restart.Scale = ScreenUnitY(1);
            restart.Initialize();
            title = new ButtonComponent(Game, "titlebutton", w / 2, (int)(h * 0.8f));
            title.Scale = ScreenUnitY(1);
            title.Initialize();
            spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            DrawOrder = 101;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            header = Game.Content.Load<Texture2D>("paused");
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (Show)
            {
                resume.Update(gameTime);
                restart.Update(gameTime);
                title.Update(gameTime);

                Resume = resume.JustPressed;
                Restart = restart.JustPressed;
                Title = title.JustPressed;

                base.Update(gameTime);
            }
        }

        public void DrawMenu(GameTime gameTime)
        {
            // Black at half opacity over the whole viewport dims the paused scene before the
            // buttons and header are drawn after it.
            spriteBatch.Draw(pixel, new Rectangle(0, 0, w, h), new Color(0, 0, 0, 0.5f));
            resume.Draw(gameTime);
            restart.Draw(gameTime);
            title.Draw(gameTime);
            base.Draw(gameTime);
            // The header's center sits at mid-width, 15 percent down, and it scales with viewport
            // width, unlike the buttons.
            spriteBatch.Draw(header, new Vector2(w / 2, (int)(h * 0.15f)), new Rectangle(0, 0, header.Width, header.Height),
                Color.White, 0, new Vector2(header.Width / 2, header.Height / 2), ScreenUnitX(1), SpriteEffects.None, 0);
        }

        private float ScreenUnitX(float f)
        {
            return Game.GraphicsDevice.Viewport.Width / 1280f * f;
        }

        private float ScreenUnitY(float f)
        {
            return Game.GraphicsDevice.Viewport.Height / 720f * f;
        }
    }

}
