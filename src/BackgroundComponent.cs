/*
 * Draws a tiled background that scrolls at a fraction of the view's movement. The view centre is
 * scaled by modifier and wrapped by the image size to give an offset. A square grid of copies is
 * then laid around the screen centre, shifted by that offset. The view comes from the constructor
 * or, if none is given, from the game services at load.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
    class BackgroundComponent : DrawableGameComponent
    {
        private Texture2D image;
        private SpriteBatch spriteBatch;
        private ViewComponent view;
        private float modifier;

        public BackgroundComponent(Game game, Texture2D image, float modifier) : base(game)
        {
            this.image = image;
            this.modifier = modifier;
        }

        public BackgroundComponent(Game game, Texture2D image, ViewComponent view, float modifier) : base(game)
        {
            this.image = image;
            this.modifier = modifier;
            this.view = view;
        }

        protected override void LoadContent()
        {
            spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            base.LoadContent();
            // A negative draw order makes the background draw before components with higher
            // orders.
            DrawOrder = -1;
            if (view == null)
            {
                view = Game.Services.GetService(typeof(ViewComponent)) as ViewComponent;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            int xView = (int)view.Center.X;
            int yView = (int)view.Center.Y;
            int sw = image.Width;
            int sh = image.Height;
            // With modifier 0.5, a view centre at x 1000 and a 512-wide image, the offset is 500 %
            // 512 = 500 pixels.
            int xB = (int)((xView * modifier)%sw);
            int yB = (int)((yView * modifier)%sh);
            // Four tiles per side below 1600 pixels of width and eight from 1600; the floor of
            // four covers screens narrower than 800.
            int units = 4 * (int)Math.Floor(Game.GraphicsDevice.Viewport.Width/800f);
            if (units < 4)
                units = 4;
            // For units 4 the index runs from -1 to 2, so four copies per axis straddle the screen
            // centre.
            for (int x = -(units/2)+1; x <= (units/2); x++)
            {
                for (int y = -(units / 2) + 1; y <= (units / 2); y++)
                {
                    spriteBatch.Draw(image, new Vector2(Game.GraphicsDevice.Viewport.Width / 2 - xB - (sw*x), Game.GraphicsDevice.Viewport.Height / 2 - yB - (sh*y)), Color.White);
                }
            }
            base.Draw(gameTime);
        }
    }
}
