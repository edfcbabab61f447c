/*
 * A laser bolt fired by the player or an enemy. Its offset from the firing ship grows by 25 units
 * along the firing angle each update. The offset is added to the ship's current position, so the
 * bolt carries its shooter's movement. A hit on an asteroid, or on the side opposed to its
 * shooter, hides it at once. The bolt then leaves the game and the collision service on the next
 * update, and leaving the view does the same.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
	class LaserComponent : DrawableGameComponent
	{
		public float X;
		public float Y;
		private float relativeX;
		private float relativeY;
		public float Angle;
		private float xSpeed;
		private float ySpeed;
		private float Speed = 25;

		private Texture2D sprite;
		private SpriteBatch spriteBatch;

		private GameComponent parent;

		private CollisionComponent collision;
		private ViewComponent view;

		private Rectangle bounds;

		public bool PlayerLaser;

		private bool delete;

		private bool draw = true;
		public int instance;
		public float BoundRadius = 10;

		public LaserComponent(Game game, Texture2D sprite, GameComponent parent)
			: base(game)
		{
			this.parent = parent;
			// Any parent other than PlayerComponent is read as an EnemyComponent.
			if (parent.GetType() == typeof(PlayerComponent))
			{
				PlayerLaser = true;
				Angle = (parent as PlayerComponent).Angle;
				X = (parent as PlayerComponent).X;
				Y = (parent as PlayerComponent).Y;
			}
			else
			{
				PlayerLaser = false;
				Angle = (parent as EnemyComponent).Angle;
				X = (parent as EnemyComponent).X;
				Y = (parent as EnemyComponent).Y;
			}
			// Angle 0 points up the screen (negative Y), matching how ships thrust.
			xSpeed = (float)(Speed * Math.Sin(Angle));
			ySpeed = (float)(Speed * -Math.Cos(Angle));

			this.sprite = sprite;
		}


		protected override void LoadContent()
		{
			spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
			collision = Game.Services.GetService(typeof(CollisionComponent)) as CollisionComponent;

			view = Game.Services.GetService(typeof(ViewComponent)) as ViewComponent;

			bounds = new Rectangle((int)X - sprite.Width / 2,
									(int)Y - sprite.Height / 2,
									sprite.Width,
									sprite.Height);

			DrawOrder = 2;

			base.LoadContent();
		}


		public override void Update(GameTime gameTime)
		{
			// Only the offset accumulates; the base is re-read from the parent each update.
			relativeX += xSpeed;
			relativeY += ySpeed;

			if (PlayerLaser)
			{
				X = (parent as PlayerComponent).X + relativeX;
				Y = (parent as PlayerComponent).Y + relativeY;
			}
			else
			{
				X = (parent as EnemyComponent).X + relativeX;
				Y = (parent as EnemyComponent).Y + relativeY;
			}

			// Checked before this update's collision test, so removal lags one update behind the
			// hit while draw already hides the bolt.
			if (delete)
			{
				Delete();
			}

			// Asteroids stop every laser. A player counts only for enemy lasers, and enemies only
			// for player lasers.
			if (collision.CheckCollision(this, typeof(AsteroidComponent)) ||
				(collision.CheckCollision(this, typeof(PlayerComponent)) && !PlayerLaser) ||
				(collision.CheckCollision(this, typeof(EnemyComponent)) && PlayerLaser))
			{
				if (!delete)
				{
					delete = true;
					draw = false;
				}
			}

			// Bounds follow the bolt for Draw's view test.
			bounds.X = (int)(X - sprite.Width / 2f);
			bounds.Y = (int)(Y - sprite.Height / 2f);
			
			base.Update(gameTime);
		}


		public void Delete()
		{
			Game.Components.Remove(this);
			collision.Remove(this);
		}


		public override void Draw(GameTime gameTime)
		{
			if (view.Intersects(bounds))
			{
				if (draw)
				{
					spriteBatch.Draw(sprite,
								new Rectangle((int)(X - view.X), (int)(Y - view.Y), sprite.Width, sprite.Height),
								new Rectangle(0, 0, sprite.Width, sprite.Height),
								Color.White,
								Angle,
								new Vector2(sprite.Width / 2, sprite.Height / 2),
								SpriteEffects.None, 0);
				}
			}
			else
			{
				// A bolt outside the view is marked so the next Update removes it.
				delete = true;
			}
			base.Draw(gameTime);
		}
	}
}
