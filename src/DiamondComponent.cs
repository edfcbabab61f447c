/*
 * A collectible spawned at a point, which registers with the collision registry on load and lives
 * for 500 updates. Each update it tests overlap with the player. A hit plays a sound, adds one to
 * the player's Diamonds, and removes the diamond from both the registry and the game's components.
 * In its last 100 updates it blinks, toggling visibility every sixth update, and Draw shows it
 * only while visible and inside the view.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Star_Miner
{
    class DiamondComponent : DrawableGameComponent
    {
        public Texture2D sprite;
        public int X;
        public int Y;
        public float BoundRadius = 15f;
        private PlayerComponent player;
        private SpriteBatch spriteBatch;
        private CollisionComponent collision;
        private ViewComponent view;
        public int instance;
        /// <summary>
        /// Counted in updates; expiry at zero uses the same removal as collection.
        /// </summary>
        private int lifeTimer = 500;
        private bool draw = true;
        private SoundEffectInstance collect;
        private Rectangle bounds;

        public DiamondComponent(Game game, int x, int y) : base(game)
        {
            X = x;
            Y = y;
        }

        protected override void LoadContent()
        {
            player = Game.Services.GetService(typeof(PlayerComponent)) as PlayerComponent;
            spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            collision = Game.Services.GetService(typeof(CollisionComponent)) as CollisionComponent;
            view = Game.Services.GetService(typeof(ViewComponent)) as ViewComponent;
            collision.Add(this);
            collect = Game.Content.Load<SoundEffect>("scoop").CreateInstance();
            sprite = Game.Content.Load<Texture2D>("diamonds");
            // Centred on the spawn point and computed once for Draw's view test.
            bounds = new Rectangle(X - sprite.Width / 2, Y - sprite.Height / 2, sprite.Width, sprite.Height);
            DrawOrder = 3;
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            lifeTimer--;
            // Uses the pairwise test, which accepts diamond-to-player and compares the centre
            // distance with the two radii.
            if (collision.CheckCollision(this, player))
            {
                collect.Play();
                player.Diamonds++;
                collision.Remove(this);
                Game.Components.Remove(this);
            }
            // Counting down from 500, the first toggle lands at 96, then 90, 84 and so on, until
            // expiry.
            if (lifeTimer <= 100 && lifeTimer % 6 == 0)
            {
                draw = !draw;
            }
            if (lifeTimer <= 0)
            {
                collision.Remove(this);
                Game.Components.Remove(this);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (draw && view.Intersects(bounds))
            {
                spriteBatch.Draw(sprite, new Rectangle(X - view.X, Y - view.Y, sprite.Width, sprite.Height), new Rectangle(0, 0, sprite.Width, sprite.Height), Color.White,
                    0f, new Vector2(sprite.Width / 2, sprite.Height / 2), SpriteEffects.None, 0f);
            }
            base.Draw(gameTime);
        }
    }
}
