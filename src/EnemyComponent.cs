/*
 * Runs one AI enemy ship. Each update it acts only while its bounds overlap the view: it steers
 * toward the player, fires lasers, takes damage from asteroids, lasers and suns, then integrates
 * momentum with friction and world clamping. LoadContent must run before Update or Draw. It loads
 * the sprites that size the bounds and registers the ship with the shared collision and gravity
 * services. Once ShieldPercent falls to zero, the ship leaves collision, plays a 16-frame
 * explosion and then removes itself from the game's components.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Star_Miner
{
	class EnemyComponent : DrawableGameComponent
	{
		public float X;
		public float Y;

		public float Angle;
		public float XMomentum;
		public float YMomentum;
		public float Speed;
		/// <summary>
		/// Equals shootDelay when ready to fire. Firing drops it by one, then it counts down to 0
		/// and resets, so shots come about 31 updates apart.
		/// </summary>
		private int shootTimer;

		private SpriteBatch spriteBatch;
		private Texture2D idleSprite;
		private Texture2D thrustSprite;
		private Texture2D sprite;
		private Texture2D shield;
		private Texture2D pixel;
		private Texture2D laserSprite;
		private Texture2D explosion;
		private float turnSpeed = 0.5f;
		private int shootDelay = 30;
		public float BoundRadius = 18;

		private bool drawShield;
		/// <summary>
		/// Rests at 20; any value below 20 means a shield flash is in progress.
		/// </summary>
		private int shieldTimer = 20;
		private int initShields = 100;
		public int Shields;
		/// <summary>
		/// Shields as a percentage of initShields, refreshed only while on screen. Update kills the
		/// ship once this is 0 or less.
		/// </summary>
		public int ShieldPercent = 100;

		public bool IsDead;
		private bool draw = true;

		private Rectangle bounds;

		private CollisionComponent collision;
		private GravityComponent gravity;
		private WorldComponent world;
		private ViewComponent view;

		/// <summary>
		/// Updates left before the AI swaps between rotating and thrusting; each swap reloads it
		/// with a random span.
		/// </summary>
		private int stateChangeTimer = 300;
		private int state; // 0 for rotate, 1 for thrust

		public int instance;

		private Random random;

		private PlayerComponent target;
		private float angleToTarget;
		private float angleDifference;

		public SoundEffectInstance thrust;
		private SoundEffectInstance hit;
		private SoundEffectInstance shields;
		private SoundEffectInstance beeps;
		private SoundEffectInstance explode;
		private SoundEffect laserShot;

		/// <summary>
		/// Frame 0 to 15 in a 4x4 explosion sheet, taken from expIndexFloat, which grows by 0.5 per
		/// update.
		/// </summary>
		private int expIndex = 0;
		private float expIndexFloat = 0;

		public EnemyComponent(Game game, int x, int y)
			: base(game)
		{
			X = x;
			Y = y;
		}


		protected override void LoadContent()
		{
			idleSprite = Game.Content.Load<Texture2D>("enemy");
			thrustSprite = Game.Content.Load<Texture2D>("enemygo");
			sprite = idleSprite;

			pixel = Game.Content.Load<Texture2D>("pixel");
			shield = Game.Content.Load<Texture2D>("shield");
			laserSprite = Game.Content.Load<Texture2D>("laser");
			explosion = Game.Content.Load<Texture2D>("explosion");

			// Services are looked up by type, so the game must register them before this component
			// loads. Collision and gravity also get this ship added to their lists.
			spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
						
			collision = Game.Services.GetService(typeof(CollisionComponent)) as CollisionComponent;
			collision.Add(this);
			
			gravity = Game.Services.GetService(typeof(GravityComponent)) as GravityComponent;
			gravity.Add(this);

			random = Game.Services.GetService(typeof(Random)) as Random;
			
			target = Game.Services.GetService(typeof(PlayerComponent)) as PlayerComponent;

			view = Game.Services.GetService(typeof(ViewComponent)) as ViewComponent;

			thrust = Game.Content.Load<SoundEffect>("THRUST").CreateInstance();
			hit = Game.Content.Load<SoundEffect>("ship_crash").CreateInstance();
			shields = Game.Content.Load<SoundEffect>("shields2").CreateInstance();
			beeps = Game.Content.Load<SoundEffect>("SENSORS").CreateInstance();
			explode = Game.Content.Load<SoundEffect>("ship_exp").CreateInstance();

			laserShot = Game.Content.Load<SoundEffect>("lasershot");

			thrust.IsLooped = true;

			shootTimer = shootDelay;

			DrawOrder = 4;

			// Bounds are the sprite rectangle centred on X, Y. Update keeps it in step for the
			// visibility test.
			bounds = new Rectangle((int)(X - sprite.Width / 2f),
						(int)(Y - sprite.Height / 2f),
						sprite.Width,
						sprite.Height);

			Shields = initShields;

			base.LoadContent();
		}


		public void SetWorld(WorldComponent world)
		{
			this.world = world;
		}


		public override void Update(GameTime gameTime)
		{

			// Recentred first so the visibility test below uses the latest position.
			bounds.X = (int)(X - sprite.Width / 2f);
			bounds.Y = (int)(Y - sprite.Height / 2f);

			if (!IsDead)
			{
				// Death is detected one update late: ShieldPercent is refreshed only after
				// UpdateAI has applied damage.
				if (ShieldPercent <= 0)
				{
					IsDead = true;
					draw = false;
					thrust.Stop();
					explode.Play();
					collision.Remove(this);
				}
				else if (view.Intersects(bounds))
				{
					// AI, physics and damage run only while visible, so an off-screen ship stays
					// frozen in place. With initShields 100, Shields 40 gives a ShieldPercent of
					// 40.
					UpdateAI();
					ShieldPercent = (int)((float)Shields / initShields * 100);
				}
				else
				{
					if (thrust.State == SoundState.Playing)
					{
						thrust.Stop();
					}
				}
			}
			else
			{
				// The explosion advances one frame every two updates; the component removes itself
				// once index 16 is reached, on screen or not.
				expIndexFloat += 0.5f;
				expIndex = (int)expIndexFloat;
				if (expIndex >= 4 * 4)
					Delete();
			}

			base.Update(gameTime);
		}


		public void Delete()
		{
			Game.Components.Remove(this);
		}


		/// <summary>
		/// Keeps the sprite inside world.Bounds. Momentum is zeroed only on the axis that hit an
		/// edge, and half sizes use integer division.
		/// </summary>
		private void CorrectPosition()
		{
			if (X - sprite.Width / 2 < world.Bounds.Left)
			{ // left
				X = world.Bounds.Left + sprite.Width / 2;
				XMomentum = 0;
			}
			if (X + sprite.Width / 2 > world.Bounds.Right)
			{ // right
				X = world.Bounds.Right - sprite.Width / 2;
				XMomentum = 0;
			}
			if (Y - sprite.Height / 2 < world.Bounds.Top)
			{ // top
				Y = world.Bounds.Top + sprite.Height / 2;
				YMomentum = 0;
			}
			if (Y + sprite.Height / 2 > world.Bounds.Bottom)
			{ // bottom
				Y = world.Bounds.Bottom - sprite.Height / 2;
				YMomentum = 0;
			}
		}


		private void UpdateAI()
		{
			stateChangeTimer--;
			
			// The heading of sprite angle A in atan2 terms is A minus π/2, since thrust goes along
			// (sin A, -cos A). For example, Angle 0 with the player straight above gives atan2(-d,
			// 0) = -π/2, so the difference is 0.
			angleToTarget = (float)Math.Atan2(target.Y - Y, target.X - X);
			angleDifference = (float)(Angle - Math.PI / 2) - angleToTarget;
			angleDifference = Normalize(angleDifference);


			if (!target.IsDead)
			{
				// Rotate
				if (state == 0) 
				{
					// Rotating ignores errors under π/16 either side, leaving a small dead zone so
					// the ship doesn't jitter.
					if (angleDifference >= Math.PI / 16 && angleDifference <= 2 * Math.PI - Math.PI / 16)
					{
						// After normalizing, values at or above π mean the target lies the other
						// way round, so the sign of the turn flips. Each turn is 0.05 radians.
						if (angleDifference >= Math.PI)
						{
							Angle += 0.1f * turnSpeed;
						}
						else
						{
							Angle += -0.1f * turnSpeed;
						}
					}
					if (stateChangeTimer <= 0)
					{
						state = 1;
						stateChangeTimer = random.Next(100, 200);
					}
				}
				// Thrust forward
				if (state == 1)
				{
					// If the rotate state switched to 1 above, this block runs in the same update.
					sprite = thrustSprite;

					float speed = 0.3f;

					// Each thrusting update adds 0.3 along the facing direction.
					XMomentum += (float)(speed * Math.Sin(Angle));
					YMomentum -= (float)(speed * Math.Cos(Angle));

					if (thrust.State == SoundState.Stopped)
					{
						thrust.Play();
					}

					// While thrusting, the ship corrects only when it is more than 90 degrees off
					// target.
					if (angleDifference >= Math.PI / 2 && angleDifference <= 3 * Math.PI / 2)
					{
						if (angleDifference >= Math.PI)
						{
							Angle += 0.1f * turnSpeed;
						}
						else
						{
							Angle += -0.1f * turnSpeed;
						}
					}

					if (stateChangeTimer <= 0)
					{
						state = 0;
						stateChangeTimer = random.Next(200, 400);
					}
				}
				else
				{
					// Any update that ends in the rotate state silences thrust and shows the idle
					// sprite.
					thrust.Stop();
					sprite = idleSprite;
				}
			}
			else
			{
				thrust.Stop();
				sprite = idleSprite;
			}

			// Shooting
			if (shootTimer < shootDelay)
			{
				// Counts down only after a shot, and resets to shootDelay at 0 so the fire check
				// below can match again.
				if (shootTimer <= 0)
				{
					shootTimer = shootDelay;
				}
				else
				{
					shootTimer--;
				}
			}
			// Fires only when the target lies within π/8 of the heading, on either side of zero.
			if (angleDifference <= Math.PI / 8 || angleDifference >= (2 * Math.PI) - (Math.PI / 8))
			{
				if (shootTimer == shootDelay)
				{
					LaserComponent laser = new LaserComponent(Game, laserSprite, this);
					laser.Initialize();
					Game.Components.Add(laser);
					collision.Add(laser);

					// Play takes a fresh pooled instance per shot, so overlapping laser sounds play together.
					laserShot.Play();

					// Leaving the ready value keeps the next update from firing again.
					shootTimer--;
				}
			}

			// Collision Checking
			if (collision.CheckCollision(this, typeof(AsteroidComponent)))
			{
				// Momentum is replaced rather than added: the ship is pushed straight away from
				// the contact point at last update's Speed, so a ship at rest gets no push.
				shieldTimer = 20;
				Vector2 p = collision.GetCollision(this, typeof(AsteroidComponent));
				float angle = (float)Math.Atan2(Y - p.Y, X - p.X);
				XMomentum = (float)Math.Cos(angle) * Speed;
				YMomentum = (float)Math.Sin(angle) * Speed;

				hit.Play();
				shieldTimer--;
				drawShield = true;

				// Each asteroid or laser hit costs 10, so ten hits empty full shields.
				Shields -= 10;
			}
			if (collision.CheckCollision(this, typeof(LaserComponent)))
			{
				shieldTimer = 20;
				// Adds a push of 5 along the angle from GetLaserCollisionAngle less π/2. This is
				// the same offset that turns sprite angles into cos and sin directions elsewhere
				// here.
				float moveAngle = collision.GetLaserCollisionAngle(this) - (float)Math.PI / 2;
				XMomentum += (float)Math.Cos(moveAngle) * 5f;
				YMomentum += (float)Math.Sin(moveAngle) * 5f;

				hit.Play();
				shields.Play();
				beeps.Play();
				shieldTimer--;
				drawShield = true;

				Shields -= 10;
			}
			if (collision.CheckCollision(this, typeof(SunComponent)))
			{
				// Contact with a sun drains 1 per update. It starts a flash only when none is
				// running.
				Shields--;
				if (shieldTimer == 20)
				{
					shields.Play();
					beeps.Play();
					shieldTimer--;
					drawShield = true;
				}
			}
			// From 19 the timer toggles the shield at 16, 12, 8 and 4. At 0 it resets to 20 and
			// hides the shield, so a hit blinks for about 19 updates.
			if (shieldTimer < 20)
			{
				if (shieldTimer % 4 == 0)
				{
					drawShield = !drawShield;
				}
				shieldTimer--;
				if (shieldTimer <= 0)
				{
					shieldTimer = 20;
					drawShield = false;
				}
			}

			// Gravity changes momentum before this update's movement uses it.
			gravity.UpdateGravity(this);


			// UPDATE POSITION ---------------------------
			float updateSpeed = 0.3f;

			X += XMomentum * updateSpeed;
			Y += YMomentum * updateSpeed;

			// Clamping waits until SetWorld has supplied a world.
			if (world != null)
			{
				CorrectPosition();
			}

			float slowdown = 250;
			float threshold = 0.00001f;

			// Friction removes 1/250 of momentum each update, so 10 becomes 9.96. Tiny leftovers
			// snap to zero.
			XMomentum -= XMomentum / slowdown;
			YMomentum -= YMomentum / slowdown;

			if (Math.Abs(XMomentum) < threshold)
				XMomentum = 0;
			if (Math.Abs(YMomentum) < threshold)
				YMomentum = 0;

			// Speed is the momentum magnitude; the next asteroid bounce uses it.
			Speed = (float)Math.Sqrt((0 - XMomentum) * (0 - XMomentum) + (0 - YMomentum) * (0 - YMomentum));
		}


		private void DrawShield()
		{
			spriteBatch.Draw(shield,
							new Vector2(X - view.X - shield.Width / 2,
										Y - view.Y - shield.Height / 2), Color.Yellow);
		}


		public override void Draw(GameTime gameTime)
		{
			// Both ship sprites are drawn with idleSprite's size and centre. This assumes the two
			// sprites share dimensions.
			if (view.Intersects(bounds))
			{
				if (draw && !IsDead)
				{
					spriteBatch.Draw(sprite,
								new Rectangle((int)(X - view.X), (int)(Y - view.Y), idleSprite.Width, idleSprite.Height),
								new Rectangle(0, 0, idleSprite.Width, idleSprite.Height),
								Color.White,
								Angle,
								new Vector2(idleSprite.Width / 2, idleSprite.Height / 2),
								SpriteEffects.None, 0);

					if (drawShield)
					{
						DrawShield();
					}
				}

				if (IsDead)
				{
					// Frame 6 selects column 6 % 4 = 2 and row 6 / 4 = 1 of the sheet, drawn
					// centred on the ship.
					spriteBatch.Draw(explosion,
						new Rectangle((int)(X - view.X), (int)(Y - view.Y), explosion.Width / 4, explosion.Width / 4),
						new Rectangle(expIndex % 4 * (explosion.Width / 4), expIndex / 4 * (explosion.Height / 4), explosion.Width / 4, explosion.Height / 4),
						Color.White,
						0,
						new Vector2(explosion.Width / 8, explosion.Height / 8),
						SpriteEffects.None, 0);
				}
			}
			base.Draw(gameTime);
		}


		/// <summary>
		/// Maps any angle into [0, 2π). C# % keeps the sign of its left operand, so adding 2π
		/// before the second % fixes negatives: -π/2 becomes 3π/2.
		/// </summary>
		private float Normalize(float angle)
		{
			return (float)((angle % (Math.PI * 2) + Math.PI * 2) % (Math.PI * 2));
		}
	}
}
