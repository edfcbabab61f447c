using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Star_Miner
{
    /// <summary>
    /// Opens on the title screen, builds each new game from the components and their services,
    /// and pauses it on Escape or Back.
    /// </summary>
    class StarMinerGame : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;
        InputManager input = new InputManager();
        CollisionComponent collision = new CollisionComponent();
        GravityComponent gravity = new GravityComponent();
        PlayerComponent player;
        PauseScreenComponent pause;
        bool title, backWasDown, startWasDown;

        public StarMinerGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
            Services.AddService(typeof(GraphicsDeviceManager), graphics);
            Content.RootDirectory = "Content";
            // The mouse stands in for the finger.
            IsMouseVisible = true;
            TouchPanel.EnableMouseTouchPoint = true;
            Services.AddService(typeof(Random), new Random());
            Services.AddService(typeof(CollisionComponent), collision);
            Services.AddService(typeof(GravityComponent), gravity);
            Services.AddService(typeof(InputManager), input);
        }

        protected override void Initialize()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            Services.AddService(typeof(SpriteBatch), spriteBatch);
            font = Content.Load<SpriteFont>("font");
            Services.AddService(typeof(SpriteFont), font);
            // Components added before base.Initialize are initialised by it; the title's are.
            ShowTitle();
            base.Initialize();
        }

        /// <summary>
        /// Drops the running game: its components, its services and what collision and gravity
        /// still track.
        /// </summary>
        private void ClearGame()
        {
            if (player != null)
                StopSounds();
            Components.Clear();
            collision.Clear();
            gravity.Clear();
            Services.RemoveService(typeof(ControlComponent));
            Services.RemoveService(typeof(PlayerComponent));
            Services.RemoveService(typeof(ViewComponent));
        }

        /// <summary>Stops the looped sounds of the ship and of every live enemy.</summary>
        private void StopSounds()
        {
            player.Engine.Stop();
            player.Thrust.Stop();
            foreach (EnemyComponent enemy in collision.enemies)
                enemy.thrust.Stop();
        }

        internal void ShowTitle()
        {
            ClearGame();
            title = true;
            // A key or finger still held from the game does not start the next one.
            startWasDown = true;
            // The title's view never moves, so the background stands still behind the text.
            Components.Add(new BackgroundComponent(this, Content.Load<Texture2D>("background"), new ViewComponent(this), 0.5f));
        }

        internal void NewGame()
        {
            ClearGame();
            title = false;
            // Services first: each component reads them when it is added and loads its content.
            ControlComponent control = new ControlComponent(this, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
            Services.AddService(typeof(ControlComponent), control);
            Components.Add(control);
            ViewComponent view = new ViewComponent(this);
            Services.AddService(typeof(ViewComponent), view);
            WorldComponent world = new WorldComponent(this);
            player = new PlayerComponent(this);
            player.SetWorld(world);
            player.SetView(view);
            player.X = world.Bounds.Center.X;
            player.Y = world.Bounds.Center.Y;
            Services.AddService(typeof(PlayerComponent), player);
            Components.Add(player);
            Components.Add(view);
            Components.Add(world);
            Components.Add(new BackgroundComponent(this, Content.Load<Texture2D>("background"), 0.5f));
            Components.Add(new HUDComponent(this, world));
            pause = new PauseScreenComponent(this);
            Components.Add(pause);
        }

        protected override void Update(GameTime gameTime)
        {
            KeyboardState k = Keyboard.GetState();
            bool backDown = k.IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed;
            bool back = backDown && !backWasDown;
            backWasDown = backDown;
            if (title)
            {
                bool startDown = k.IsKeyDown(Keys.Enter) || input.GetTouches().Count > 0;
                if (back)
                    Exit();
                else if (startDown && !startWasDown)
                    NewGame();
                startWasDown = startDown;
            }
            else if (pause.Show)
            {
                // While paused only the menu runs; its flags hold for the frame a button was let go.
                pause.Update(gameTime);
                if (pause.Resume)
                    pause.Show = false;
                else if (pause.Restart)
                    NewGame();
                else if (pause.Title)
                    ShowTitle();
            }
            else if (back)
            {
                pause.Show = true;
                StopSounds();
            }
            else
            {
                base.Update(gameTime);
                // The ship removes itself once its explosion has played out.
                if (!Components.Contains(player))
                    ShowTitle();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            base.Draw(gameTime);
            if (title)
            {
                string text = "STAR MINER - tap, click or press Enter to start";
                spriteBatch.DrawString(font, text, new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height) / 2 - font.MeasureString(text) / 2, Color.White);
            }
            else if (pause.Show)
            {
                pause.DrawMenu(gameTime);
            }
            spriteBatch.End();
        }
    }
}
