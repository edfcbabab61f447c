using Microsoft.Xna.Framework;

namespace Star_Miner
{
    /// <summary>
    /// The part of the world on screen. X,Y is the world point at the screen's top-left; every
    /// update it moves so that the player's ship sits in the middle of the screen.
    /// </summary>
    class ViewComponent : GameComponent
    {
        public int X, Y;

        public ViewComponent(Game game)
            : base(game)
        {
            // Updated after the player, so the view follows this frame's position.
            UpdateOrder = 1;
        }

        public Vector2 Center
        {
            get { return new Vector2(X + Game.GraphicsDevice.Viewport.Width / 2, Y + Game.GraphicsDevice.Viewport.Height / 2); }
        }

        public bool Intersects(Rectangle rectangle)
        {
            return new Rectangle(X, Y, Game.GraphicsDevice.Viewport.Width, Game.GraphicsDevice.Viewport.Height).Intersects(rectangle);
        }

        public override void Update(GameTime gameTime)
        {
            PlayerComponent player = Game.Services.GetService(typeof(PlayerComponent)) as PlayerComponent;
            X = (int)player.X - Game.GraphicsDevice.Viewport.Width / 2;
            Y = (int)player.Y - Game.GraphicsDevice.Viewport.Height / 2;
            base.Update(gameTime);
        }
    }
}
