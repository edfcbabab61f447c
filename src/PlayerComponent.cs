/*
 * Simulates and draws the player's ship: turning, thrust that burns fuel, shooting, shield damage,
 * diamond trading and a death explosion. Each Update while alive runs UpdateInput, which reads
 * keyboard and control input, resolves collisions through the shared collision component, applies
 * gravity and then moves the ship with momentum and friction; the fuel and shield percentages are
 * refreshed afterwards. Once ShieldPercent reaches zero the ship leaves collision, plays the
 * explosion sheet and removes itself from the game. SetWorld and SetView are optional: without a
 * world the position is not clamped, and without a view the ship is drawn at screen center.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;


namespace Star_Miner
{
    class PlayerComponent : DrawableGameComponent
    {
        /// <summary>
        /// Angle is in radians with 0 pointing up the screen; Speed is the momentum length left by
        /// the last UpdateInput and sets asteroid bounce speed.
        /// </summary>
        public float X, Y, Angle, XMomentum, YMomentum, Speed;
        float turnSpeed = 0.5f;
        /// <summary>
        /// shootTimer equal to shootDelay means ready to fire; any lower value is a cooldown in
        /// progress.
        /// </summary>
        int shootDelay = 15, shootTimer;
        public float BoundRadius = 18;
        /// <summary>
        /// 20 means no shield flash is running; values below 20 count a flash down.
        /// </summary>
        int shieldTimer = 20;
        bool drawShield = false;
        /// <summary>
        /// Each frame of thrust burns one unit, so a full tank lasts 4000 frames of thrust.
        /// </summary>
        int initFuel = 4000;
        public int Fuel, FuelPercent = 100;
        /// <summary>
        /// An asteroid or laser hit costs initShields / 30 = 10, a tenth of a full shield.
        /// </summary>
        int initShields = 300;
        public int Shields, ShieldPercent = 100, Diamonds;
        bool draw = true, f4Down;
        public bool IsDead;
        CollisionComponent collision;
        GravityComponent gravity;
        InputManager input;
        ControlComponent control;
        WorldComponent world;
        ViewComponent view;

        int expIndex;
        float expIndexFloat;

        SpriteBatch spriteBatch;
        Texture2D idleSprite, thrustSprite, sprite, shield, pixel, laserSprite, explosion;
        Rectangle destination;
        public SoundEffectInstance Engine, Thrust;
        SoundEffectInstance hit, shields, beeps, explode, refuel;
        SoundEffect laserShot;

        public PlayerComponent(Game game)
            : base(game)
        { }

        protected override void LoadContent()
        {
            idleSprite = Game.Content.Load<Texture2D>("starship");
            thrustSprite = Game.Content.Load<Texture2D>("starshipgo");
            sprite = idleSprite;
            pixel = Game.Content.Load<Texture2D>("pixel");
            shield = Game.Content.Load<Texture2D>("shield");
            laserSprite = Game.Content.Load<Texture2D>("laser");
            explosion = Game.Content.Load<Texture2D>("explosion");
            spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            collision = Game.Services.GetService(typeof(CollisionComponent)) as CollisionComponent;
            collision.Add(this);
            gravity = Game.Services.GetService(typeof(GravityComponent)) as GravityComponent;
            gravity.Add(this);
            input = Game.Services.GetService(typeof(InputManager)) as InputManager;
            control = Game.Services.GetService(typeof(ControlComponent)) as ControlComponent;
            Engine = Game.Content.Load<SoundEffect>("engine").CreateInstance();
            Thrust = Game.Content.Load<SoundEffect>("THRUST").CreateInstance();
            hit = Game.Content.Load<SoundEffect>("ship_crash").CreateInstance();
            shields = Game.Content.Load<SoundEffect>("shields2").CreateInstance();
            beeps = Game.Content.Load<SoundEffect>("SENSORS").CreateInstance();
            explode = Game.Content.Load<SoundEffect>("ship_exp").CreateInstance();
            refuel = Game.Content.Load<SoundEffect>("REFUEL").CreateInstance();
            laserShot = Game.Content.Load<SoundEffect>("lasershot");
            Engine.IsLooped = true;
            Engine.Stop();
            Engine.Volume = 0.4f;
            Thrust.IsLooped = true;
            shootTimer = shootDelay;
            DrawOrder = 4;
            Fuel = initFuel;
            Shields = initShields;
            base.LoadContent();
        }

        public void SetWorld(WorldComponent world)
        {
            this.world = world;
        }

        public void SetView(ViewComponent view)
        {
            this.view = view;
        }

        public override void Update(GameTime gameTime)
        {
            if (!IsDead)
            {
                // ShieldPercent is the value left by the previous frame, and its integer
                // truncation ends the ship before Shields reaches zero: Shields 2 gives (int)(2 /
                // 300 * 100) = 0.
                if (ShieldPercent <= 0)
                {
                    IsDead = true;
                    draw = false;
                    Thrust.Stop();
                    explode.Play();
                    // Taking the wreck out of collision checks leaves the explosion undisturbed.
                    collision.Remove(this);
                }
                else
                {

                    UpdateInput();
                    if (Engine.State != SoundState.Playing)
                    {
                        Engine.Play();
                    }

                    FuelPercent = (int)((float)Fuel / initFuel * 100);
                    ShieldPercent = (int)((float)Shields / initShields * 100);
                }
            }
            else
            {
                if (Engine.State == SoundState.Playing)
                    Engine.Stop();
                if (Thrust.State == SoundState.Playing)
                    Thrust.Stop();
                // Stepping by 0.5 shows each of the 16 sheet frames for two updates, so removal
                // comes 32 updates after death.
                expIndexFloat += 0.5f;
                expIndex = (int)expIndexFloat;
                if (expIndex >= 16)
                {
                    Delete();
                }
            }
            base.Update(gameTime);
        }

        public void Delete()
        {
            Game.Components.Remove(this);
        }

        private void CorrectPosition()
        {
            // These checks keep the whole sprite inside world.Bounds and stop motion only along
            // the axis that met an edge.
            if (X - sprite.Width / 2 < world.Bounds.Left)
            {
                X = world.Bounds.Left + sprite.Width / 2;
                XMomentum = 0;
            }
            if (X + sprite.Width / 2 > world.Bounds.Right)
            {
                X = world.Bounds.Right - sprite.Width / 2;
                XMomentum = 0;
            }
            if (Y - sprite.Height / 2 < world.Bounds.Top)
            {
                Y = world.Bounds.Top + sprite.Height / 2;
                YMomentum = 0;
            }
            if (Y + sprite.Height / 2 > world.Bounds.Bottom)
            {
                Y = world.Bounds.Bottom - sprite.Height / 2;
                YMomentum = 0;
            }
        }

        private void UpdateInput()
        {
            KeyboardState k = Keyboard.GetState();

            if (k.IsKeyDown(Keys.Left) || control.IsPressed("left"))
            {
                // Each frame of turning changes Angle by 0.1 * 0.5 = 0.05 radians.
                Angle += -0.1f * turnSpeed;
            }
            if (k.IsKeyDown(Keys.Right) || control.IsPressed("right"))
            {
                Angle += 0.1f * turnSpeed;
            }
            // f4Down holds last frame's key state, so fullscreen toggles once per press rather
            // than every frame the key is held.
            if (k.IsKeyDown(Keys.F4) && !f4Down)
            {
                GraphicsDeviceManager g = Game.Services.GetService(typeof(GraphicsDeviceManager)) as GraphicsDeviceManager;
                g.IsFullScreen = !g.IsFullScreen;
                g.ApplyChanges();
            }
            f4Down = k.IsKeyDown(Keys.F4);
            if ((k.IsKeyDown(Keys.Up) || control.IsPressed("boost")) && Fuel > 0)
            {
                sprite = thrustSprite;
                float amount = 0.3f;
                // With Angle 0 this pushes straight up the screen (sin 0 = 0, cos 0 = 1, screen Y
                // grows downward); at Angle π/2 it pushes right.
                XMomentum += (float)(amount * Math.Sin(Angle));
                YMomentum -= (float)(amount * Math.Cos(Angle));
                if (Thrust.State == SoundState.Stopped)
                {
                    Thrust.Play();
                }
                Fuel -= 1;
            }
            else if (k.IsKeyDown(Keys.Down) && Fuel > 0)
            {
                // Reverse thrust is only on the keyboard and keeps the idle sprite.
                sprite = idleSprite;
                float amount = 0.3f;
                XMomentum -= (float)(amount * Math.Sin(Angle));
                YMomentum += (float)(amount * Math.Cos(Angle));
                if (Thrust.State == SoundState.Stopped)
                {
                    Thrust.Play();
                }
                Fuel -= 1;
            }
            else
            {
                Thrust.Stop();
                sprite = idleSprite;
            }

            // After a shot the timer counts 14 down to 0 and resets to 15 on the next frame, where
            // the check below can fire again, so holding fire shoots every 15 frames.
            if (shootTimer < shootDelay)
            {
                if (shootTimer <= 0)
                {
                    shootTimer = shootDelay;
                }
                else
                    shootTimer -= 1;
            }

            if (k.IsKeyDown(Keys.Space) || control.IsPressed("shoot"))
            {
                if (shootTimer == shootDelay)
                {
                    LaserComponent laser = new LaserComponent(Game, laserSprite, this);
                    laser.Initialize();
                    Game.Components.Add(laser);
                    collision.Add(laser);
                    laserShot.Play();
                    shootTimer -= 1;
                }
            }

            if (collision.CheckCollision(this, typeof(AsteroidComponent)))
            {
                // Setting 20 and then stepping to 19 restarts the flash even if one was already
                // running.
                shieldTimer = 20;
                Vector2 p = collision.GetCollision(this, typeof(AsteroidComponent));
                float angle = (float)Math.Atan2(Y - p.Y, X - p.X);
                // Momentum is replaced by the previous frame's Speed pointed away from the contact
                // point, so the ship leaves at the speed it arrived.
                XMomentum = ((float)(Math.Cos(angle)) * Speed);
                YMomentum = ((float)(Math.Sin(angle)) * Speed);
                hit.Play();
                shieldTimer -= 1;
                drawShield = true;
                Shields -= initShields / 30;
            }
            if (collision.CheckCollision(this, typeof(LaserComponent)))
            {
                shieldTimer = 20;
                // The push of 5 is added along the returned angle turned back a quarter turn.
                float angle = collision.GetLaserCollisionAngle(this) - ((float)Math.PI / 2);
                XMomentum += ((float)(Math.Cos(angle)) * 5);
                YMomentum += ((float)(Math.Sin(angle)) * 5);
                hit.Play();
                shields.Play();
                beeps.Play();
                shieldTimer -= 1;
                drawShield = true;
                Shields -= initShields / 30;
            }
            if (collision.CheckCollision(this, typeof(SunComponent)))
            {
                // The sun drains one shield point per frame, but sound and flash start only when
                // no flash is running.
                Shields -= 1;
                if (shieldTimer == 20)
                {
                    shields.Play();
                    beeps.Play();
                    shieldTimer -= 1;
                    drawShield = true;
                }
            }
            if (collision.CheckCollision(this, typeof(PlanetComponent)))
            {
                // Touching any planet trades all carried diamonds.
                TradeDiamonds();
            }
            // From 19 the shield toggles every 4 ticks; when the count reaches 0 it returns to 20
            // with the shield hidden, which also lets the sun warning play again.
            if (shieldTimer < 20)
            {
                if (shieldTimer % 4 == 0)
                {
                    drawShield = !drawShield;
                }
                shieldTimer -= 1;
                if (shieldTimer <= 0)
                {
                    shieldTimer = 20;
                    drawShield = false;
                }
            }

            // Gravity is applied before the move below.
            gravity.UpdateGravity(this);


            float speed = 0.3f;
            // Only 0.3 of the momentum moves the ship each frame.
            X += XMomentum * speed;
            Y += YMomentum * speed;
            if (world != null)
                CorrectPosition();

            float MOMENTUM_DECREMENTOR = 250;
            float MINIMUM = 0.00001f;
            // Friction removes 1/250 of momentum per frame, e.g. 10 becomes 9.96; values below
            // 0.00001 are zeroed so drift ends.
            XMomentum -= XMomentum / MOMENTUM_DECREMENTOR;
            YMomentum -= YMomentum / MOMENTUM_DECREMENTOR;

            if (Math.Abs(XMomentum) < MINIMUM)
                XMomentum = 0;
            if (Math.Abs(YMomentum) < MINIMUM)
                YMomentum = 0;
            // Speed is kept for the next frame's asteroid bounce.
            Speed = ((float)Math.Sqrt(((-XMomentum) * (-XMomentum) + (-YMomentum) * (-YMomentum))));
        }

        public void TradeDiamonds()
        {
            // This check keeps the refuel sound from playing every frame the ship rests on a
            // planet with nothing to trade.
            if (Diamonds > 0)
            {
                // Each diamond is worth a twentieth of a full load: 3 diamonds give 600 fuel and
                // 45 shields, each capped at its starting maximum.
                Fuel += (int)(Diamonds * (initFuel / 20f));
                Shields += (int)(Diamonds * (initShields / 20f));
                if (Fuel > initFuel)
                    Fuel = initFuel;
                if (Shields > initShields)
                    Shields = initShields;
                Diamonds = 0;
                refuel.Play();
            }
        }

        private void DrawShield()
        {
            // destination holds the ship's center, so subtracting half the shield size centers the
            // shield on the ship.
            spriteBatch.Draw(shield, new Vector2(destination.X - shield.Width / 2, destination.Y - shield.Height / 2), Color.White);
        }

        public override void Draw(GameTime gameTime)
        {
            int w, h;
            w = Game.GraphicsDevice.Viewport.Width;
            h = Game.GraphicsDevice.Viewport.Height;
            if (draw && !IsDead)
            {
                if (view != null)
                {
                    // The position is drawn relative to view.X and view.Y, like the explosion.
                    destination = new Rectangle((int)(X - view.X), (int)(Y - view.Y), idleSprite.Width, idleSprite.Height);
                }
                else
                {
                    destination = new Rectangle(w / 2, h / 2, idleSprite.Width, idleSprite.Height);
                }
                // Both ship sprites are drawn at idleSprite's size with a centered origin, so the
                // rectangle's position is the ship's center and rotation turns around it.
                spriteBatch.Draw(sprite, destination, new Rectangle(0, 0, idleSprite.Width, idleSprite.Height), Color.White, Angle,
                    new Vector2(idleSprite.Width / 2, idleSprite.Height / 2), SpriteEffects.None, 0);
                if (drawShield)
                {
                    DrawShield();
                }
            }
            if (IsDead)
            {
                // The explosion sheet is a 4x4 grid; expIndex picks the column by modulo and the
                // row by division. The destination uses Width/4 for both sides and is placed like
                // the ship.
                spriteBatch.Draw(explosion, new Rectangle(view != null ? (int)(X - view.X) : w / 2, view != null ? (int)(Y - view.Y) : h / 2, explosion.Width / 4, explosion.Width / 4),
                    new Rectangle(expIndex % 4 * (explosion.Width / 4),
                        expIndex / 4 * (explosion.Height / 4),
                        explosion.Width / 4,
                        explosion.Height / 4),
                    Color.White, 0, new Vector2(explosion.Width / 8, explosion.Height / 8), SpriteEffects.None, 0);
            }

            base.Draw(gameTime);
        }
    }
}
