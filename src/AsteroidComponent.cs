/*
 * Each asteroid is a randomly rotated and possibly mirrored sprite that registers with the shared
 * collision registry when its content loads. On each update it tests for overlap with player
 * lasers. A hit costs health and starts a red flashing cycle driven by hurtTimer. At zero health
 * it plays an explosion, may spawn a diamond, leaves the registry and switches to a dead state. In
 * that state Update steps through a 4x4 explosion sheet that Draw renders, until the component
 * removes itself from the game.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Star_Miner
{
    class AsteroidComponent : DrawableGameComponent
    {
        /// <summary>
        /// Radius used by the collision registry's circle tests, measured from X and Y.
        /// </summary>
        public float BoundRadius = 15f;
        public Texture2D sprite;
        private Texture2D pixel;
        private float angle;
        private int Health = 5;
        public int X;
        public int Y;
        private SpriteEffects flip;
        private PlayerComponent player;
        /// <summary>
        /// hurtTimer rests at this value while idle; any smaller value means a flash cycle is
        /// running.
        /// </summary>
        private int hurtDuration = 30;
        private Color color = Color.White;
        private SpriteBatch spriteBatch;
        private CollisionComponent collision;
        /// <summary>
        /// Position of this asteroid in the registry's asteroid list, set by Add and kept in step
        /// by Remove.
        /// </summary>
        public int instance;
        private int hurtTimer;
        private bool draw = true;
        private SoundEffect hitSound;
        private SoundEffectInstance hit;
        private SoundEffect explodeSound;
        private SoundEffectInstance explode;
        private Texture2D explosion;
        private int expIndex;
        /// <summary>
        /// Grows by half a cell per update, so each explosion cell shows for two updates; expIndex
        /// is its truncated value.
        /// </summary>
        private float expIndexFloat;
        private bool dead;
        private Random random;
        private ViewComponent view;
        private Rectangle bounds;
        private int diamondChance = 3;

        public AsteroidComponent(Game game, Texture2D sprite, int x, int y) : base(game)
        {
            X = x;
            Y = y;
            this.sprite = sprite;
        }

        protected override void LoadContent()
        {
            random = Game.Services.GetService(typeof(Random)) as Random;
            // A random whole degree from 0 to 359, converted to radians for SpriteBatch's
            // rotation.
            angle = random.Next(0, 360) * (float)(Math.PI/180);
            // Next(1, 3) returns 1 or 2, so about half the asteroids are mirrored.
            if (random.Next(1, 3) == 1)
            {
                flip = SpriteEffects.FlipHorizontally;
            }
            explosion = Game.Content.Load<Texture2D>("explosion");
            hitSound = Game.Content.Load<SoundEffect>("ast_hit");
            explodeSound = Game.Content.Load<SoundEffect>("ast_exp");
            player = Game.Services.GetService(typeof(PlayerComponent)) as PlayerComponent;
            spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
            collision = Game.Services.GetService(typeof(CollisionComponent)) as CollisionComponent;
            view = Game.Services.GetService(typeof(ViewComponent)) as ViewComponent;
            // Registering also stamps instance, which the registry's Remove needs later to find
            // this entry.
            collision.Add(this);
            hurtTimer = hurtDuration;
            pixel = Game.Content.Load<Texture2D>("pixel");
            DrawOrder = 3;
            // Bounds are centred on X and Y and computed once, so Draw's view test uses the
            // position at load time.
            bounds = new Rectangle(X - sprite.Width / 2, Y - sprite.Height / 2, sprite.Width, sprite.Height);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            if (!dead)
            {
                // Only player lasers are scanned for an asteroid, and the test repeats every
                // update, so each update a laser still overlaps costs another point of health.
                if (collision.CheckCollision(this, typeof(LaserComponent)))
                {
                    Health--;
                    // Dropping hurtTimer below hurtDuration is what starts the flash block below,
                    // in this same update.
                    hurtTimer--;
                    if (Health <= 0)
                    {
                        explode = explodeSound.CreateInstance();
                        explode.Play();
                        draw = false;
                        dead = true;
                        // With diamondChance 3, Next(0, 3) gives 0, 1 or 2, so a diamond drops
                        // about a third of the time.
                        if (random.Next(0, diamondChance) == 0)
                        {
                            DiamondComponent diamond = new DiamondComponent(Game, X, Y);
                            // DrawableGameComponent.Initialize runs LoadContent, so the diamond
                            // registers with the collision registry and loads its sprite before it
                            // joins the game's components.
                            diamond.Initialize();
                            Game.Components.Add(diamond);
                        }
                        // Once out of the asteroid list, no registry query finds this asteroid
                        // while its explosion plays.
                        collision.Remove(this);
                    }
                    else
                    {
                        hit = hitSound.CreateInstance();
                        hit.Play();
                    }
                }
                // hurtDuration / 7 is 4 here. A hit leaves 29; the first flash update turns the
                // sprite red and hidden and drops the timer to 28. The next update sees 28 % 4 ==
                // 0 and shows it, and visibility keeps toggling every four updates until the timer
                // reaches zero and resets to white and visible. A further hit during the cycle
                // takes an extra step off.
                if (hurtTimer < hurtDuration)
                {
                    if (hurtTimer <= 0)
                    {
                        hurtTimer = hurtDuration;
                        color = Color.White;
                        draw = true;
                    }
                    else
                    {
                        if (color != Color.Red)
                        {
                            color = Color.Red;
                            draw = false;
                        }
                        if (hurtTimer % (hurtDuration / 7) == 0)
                        {
                            draw = !draw;
                        }
                        hurtTimer--;
                    }
                }
            }
            else
            {
                expIndexFloat += 0.5f;
                expIndex = (int)expIndexFloat;
                // Cells 0 to 15 fill the 4x4 sheet, so index 16 ends the animation, on screen or
                // not.
                if (expIndex >= 16)
                {
                    Delete();
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Removes the component from the game only; the collision entry was already dropped when
        /// health ran out.
        /// </summary>
        public void Delete()
        {
            Game.Components.Remove(this);
        }

        public override void Draw(GameTime gameTime)
        {
            // The same load-time bounds cull both the living sprite and the explosion.
            if (view.Intersects(bounds))
            {
                if (draw && !dead)
                {
                    // The destination is the world position minus the view offset, and the centre
                    // origin makes X, Y the rotation point.
                    spriteBatch.Draw(sprite, new Rectangle(X - view.X, Y - view.Y, sprite.Width, sprite.Height),
                    new Rectangle(0, 0, sprite.Width, sprite.Height), color, angle,
                    new Vector2(sprite.Width / 2, sprite.Height / 2), flip, 0f);
                }
                    if (dead)
                {
                    // Each cell is a quarter of the sheet on each side. expIndex 6, for example,
                    // picks column 6 % 4 = 2 and row 6 / 4 = 1, and the half-cell origin centres
                    // the explosion on X, Y.
                    spriteBatch.Draw(explosion, new Rectangle(X - view.X, Y - view.Y, explosion.Width / 4, explosion.Width / 4),
                        new Rectangle((expIndex % 4) * (explosion.Width / 4), (expIndex / 4) * (explosion.Height / 4), explosion.Width / 4, explosion.Height / 4),
                        Color.White, 0f,
                        new Vector2(explosion.Width / 8, explosion.Height / 8), SpriteEffects.None, 0f);
                }
            }
            base.Draw(gameTime);
        }
    }
}
