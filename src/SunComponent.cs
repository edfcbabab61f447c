using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
    /// <summary>
    /// Still sun. It registers with gravity and collision so it pulls the ships and burns their
    /// shields on contact.
    /// </summary>
    class SunComponent : DrawableGameComponent
    {
        public Texture2D sprite;
        public int X, Y;
        public float BoundRadius = 63;
        SpriteBatch spriteBatch;
        ViewComponent view;
        Rectangle bounds;

        public SunComponent(Game game, Texture2D sprite, int x, int y)
            : base(game)
        {
            this.X = x;
            this.Y = y;
            this.sprite = sprite;
        }

        protected override void LoadContent()
        {
            spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            view = Game.Services.GetService(typeof(ViewComponent)) as ViewComponent;
            (Game.Services.GetService(typeof(GravityComponent)) as GravityComponent).Add(this);
            (Game.Services.GetService(typeof(CollisionComponent)) as CollisionComponent).Add(this);
            bounds = new Rectangle(X - sprite.Width / 2, Y - sprite.Height / 2, sprite.Width, sprite.Height);
            DrawOrder = 1;
            base.LoadContent();
        }

        public override void Draw(GameTime gameTime)
        {
            if (view.Intersects(bounds))
                spriteBatch.Draw(sprite, new Rectangle(X - view.X, Y - view.Y, sprite.Width, sprite.Height),
                    new Rectangle(0, 0, sprite.Width, sprite.Height), Color.White, 0, new Vector2(sprite.Width / 2, sprite.Height / 2), SpriteEffects.None, 1f);
            base.Draw(gameTime);
        }
    }
}
