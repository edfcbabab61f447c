using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
    /// <summary>
    /// The bounded world: the ships are kept inside Bounds, and the level (a sun, planets,
    /// asteroids and enemies) is laid out inside it when the component is initialised.
    /// </summary>
    class WorldComponent : GameComponent
    {
        public Rectangle Bounds = new Rectangle(0, 0, 4000, 4000);
        Random random;

        public WorldComponent(Game game)
            : base(game)
        { }

        public override void Initialize()
        {
            random = Game.Services.GetService(typeof(Random)) as Random;
            Texture2D planet = Game.Content.Load<Texture2D>("planet");
            Texture2D asteroid = Game.Content.Load<Texture2D>("asteroid");
            Point p = Place();
            Game.Components.Add(new SunComponent(Game, Game.Content.Load<Texture2D>("sun"), p.X, p.Y));
            for (int i = 0; i < 4; i++)
            {
                p = Place();
                Game.Components.Add(new PlanetComponent(Game, planet, p.X, p.Y));
            }
            for (int i = 0; i < 40; i++)
            {
                p = Place();
                Game.Components.Add(new AsteroidComponent(Game, asteroid, p.X, p.Y));
            }
            for (int i = 0; i < 5; i++)
            {
                p = Place();
                EnemyComponent enemy = new EnemyComponent(Game, p.X, p.Y);
                enemy.SetWorld(this);
                Game.Components.Add(enemy);
            }
            base.Initialize();
        }

        private Point Place()
        {
            // Keeps the level clear of the middle of the world, where the player's ship starts.
            Point p;
            do
            {
                p = new Point(random.Next(Bounds.Left + 100, Bounds.Right - 100), random.Next(Bounds.Top + 100, Bounds.Bottom - 100));
            }
            while (Vector2.Distance(p.ToVector2(), Bounds.Center.ToVector2()) < 800);
            return p;
        }
    }
}
