/*
 * An on-screen button that reads touches from the input service on each update. It counts as
 * pressed while any touch that is newly down or moving lies inside its scaled bounds, and it turns
 * gray while pressed. JustPressed is raised for a single update when a press ends. The image and
 * bounds are fixed in Initialize, so Scale must be set before that call.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Star_Miner
{
    class ButtonComponent : DrawableGameComponent
    {
        private Texture2D image;
        /// <summary>
        /// Also the text ControlComponent matches against, by substring, when a button is queried.
        /// </summary>
        public string ImageName;
        private InputManager input;
        private Vector2 position;
        public bool IsPressed;
        public bool JustPressed;
        private SpriteBatch spriteBatch;
        public float Scale = 1f;
        private Rectangle bounds;
        private Color color = Color.White;

        public ButtonComponent(Game game, string image, int x, int y) : base(game)
        {
            ImageName = image;
            position = new Vector2(x, y);
        }

        public override void Initialize()
        {
            input = Game.Services.GetService(typeof(InputManager)) as InputManager;
            spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            image = Game.Content.Load<Texture2D>(ImageName);
            // Bounds are centred on position: a 64-pixel image at Scale 1.6 and x 160 becomes 102
            // wide, with its left edge at 160 - 51 = 109.
            bounds = new Rectangle((int)position.X - (int)(image.Width * Scale) / 2, (int)position.Y - (int)(image.Height * Scale)/ 2,
                (int)(image.Width * Scale), (int)(image.Height * Scale));
            // A high draw order places buttons after lower-ordered components such as the world
            // sprites.
            DrawOrder = 100;
            base.Initialize();
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Draw(image, bounds, color);
            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime)
        {
            if (JustPressed)
            {
                JustPressed = false;
            }

            bool oldPress = IsPressed;

            // Both flags restart false on every update, so they reflect only the touches read now.
            JustPressed = false;
            IsPressed = false;

                TouchCollection touches = input.GetTouches();
                if (touches.Count > 0)
                {
                    foreach (TouchLocation touch in touches)
                    {
                        // Released touches are ignored, so lifting a finger ends the press in that
                        // update.
                        if (touch.State == TouchLocationState.Pressed || touch.State == TouchLocationState.Moved)
                        {
                            if (bounds.Contains(new Point((int)touch.Position.X, (int)touch.Position.Y)))
                            {
                                IsPressed = true;
                            }
                        }
                    }
                }

                // JustPressed marks the update in which a press ends, not the one in which it
                // begins.
                if (oldPress && !IsPressed)
                {
                    JustPressed = true;
                }

            if (IsPressed)
            {
                color = Color.Gray;
            }
            else
            {
                color = Color.White;
            }

            base.Update(gameTime);
        }
    }
}
