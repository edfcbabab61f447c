/*
 * Places a planet at a fixed world position that takes part in gravity and collision and is drawn
 * only when in view. LoadContent fetches the shared services, registers the planet with the
 * gravity and collision components and computes its culling rectangle, so those services must be
 * registered first. Draw checks that rectangle against the view and draws the sprite offset by the
 * view's position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
    class PlanetComponent : DrawableGameComponent
    {
        public Texture2D sprite;
        public int X, Y;
        public float BoundRadius = 63;
        PlayerComponent player;
        SpriteBatch spriteBatch;
        ViewComponent view;
        Rectangle bounds;

        public PlanetComponent(Game game, Texture2D sprite, int x, int y)
            : base(game)
        {
            this.X = x;
            this.Y = y;
            this.sprite = sprite;
        }

        protected override void LoadContent()
        {
            player = Game.Services.GetService(typeof(PlayerComponent)) as PlayerComponent;
            spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;

            view = Game.Services.GetService(typeof(ViewComponent)) as ViewComponent;

            GravityComponent g = Game.Services.GetService(typeof(GravityComponent)) as GravityComponent;
            g.Add(this);

            CollisionComponent c = Game.Services.GetService(typeof(CollisionComponent)) as CollisionComponent;
            c.Add(this);
            // X and Y are the planet's center, so the rectangle reaches half the sprite size to
            // each side; it is computed once, here.
            bounds = new Rectangle(X - sprite.Width / 2, Y - sprite.Height / 2, sprite.Width, sprite.Height);
            DrawOrder = 1;
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // The destination position paired with an origin at the sprite's center puts the
            // planet's center at X - view.X, Y - view.Y.
            if (view.Intersects(bounds))
                spriteBatch.Draw(sprite, new Rectangle(X - view.X, Y - view.Y, sprite.Width, sprite.Height),
                    new Rectangle(0, 0, sprite.Width, sprite.Height), Color.White, 0, new Vector2(sprite.Width / 2, sprite.Height / 2), SpriteEffects.None, 1f);
            base.Draw(gameTime);
        }
    }
}
