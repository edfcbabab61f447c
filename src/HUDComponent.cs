/*
 * Draws the player's fuel and shield bars and a radar showing the player and every enemy in a list
 * shared with the collision service. The layout is written for an 800x640 screen, and ScreenUnitX
 * and ScreenUnitY scale it to the real viewport. LoadContent sets the textures, positions and
 * scale. Initialize then builds the radar rectangle from them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
	class HUDComponent : DrawableGameComponent
	{
		PlayerComponent player;
		WorldComponent world;

		Texture2D bar;
		Texture2D radar;
		Texture2D reddot;
		Texture2D pixel;

		SpriteBatch spriteBatch;
		SpriteFont font;

		Vector2 position1;
		Vector2 position2;
		Vector2 textPosition1;
		Vector2 textPosition2;

		Rectangle radarBounds;

		List<EnemyComponent> enemies = new List<EnemyComponent>();

		float scale;

		public HUDComponent(Game game, WorldComponent world)
			: base(game)
		{
			this.world = world;
		}


		public override void Initialize()
		{
			// In XNA, DrawableGameComponent.Initialize calls LoadContent, so radar and scale are
			// set before radarBounds uses them.
			base.Initialize();

			radarBounds = new Rectangle((int)(Game.GraphicsDevice.Viewport.Width - (ScreenUnitX(20) + ScreenUnitX(radar.Width))),
										(int)(ScreenUnitY(20)),
										(int)(radar.Width * scale),
										(int)(radar.Height * scale));

			// This replaces the field's own list with the collision service's list. Enemies that
			// service holds appear on the radar without going through Add.
			enemies = (Game.Services.GetService(typeof(CollisionComponent)) as CollisionComponent).enemies;
		}


		protected override void LoadContent()
		{
			bar = Game.Content.Load<Texture2D>("bar");
			radar = Game.Content.Load<Texture2D>("radar");
			reddot = Game.Content.Load<Texture2D>("reddot");
			pixel = Game.Content.Load<Texture2D>("pixel");

			player = Game.Services.GetService(typeof(PlayerComponent)) as PlayerComponent;
			spriteBatch = Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
			font = Game.Services.GetService(typeof(SpriteFont)) as SpriteFont;

			position1 = new Vector2(ScreenUnitX(20), ScreenUnitY(25));
			position2 = new Vector2(ScreenUnitX(20), ScreenUnitY(48));
			textPosition1 = new Vector2(ScreenUnitX(25) + ScreenUnitX(bar.Width), ScreenUnitY(20));
			textPosition2 = new Vector2(ScreenUnitX(25) + ScreenUnitX(bar.Width), ScreenUnitY(40));

			// Width over 800, so a 1600-wide viewport gives 2. This scale sizes the bars, radar,
			// text and dots.
			scale = ScreenUnitX(1f);
			DrawOrder = 5;

			base.LoadContent();
		}


		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}


		private void DrawBars()
		{
			// Each bar is cropped, not squeezed: the source takes the same fraction of the texture
			// width as the destination. At 50 percent fuel, the left half of the bar shows at
			// scaled size.
			float fuel = (float)player.FuelPercent / 100;
			float shield = (float)player.ShieldPercent / 100;

			int width1 = (int)(fuel * bar.Width * scale);
			int width2 = (int)(shield * bar.Width * scale);
			
			spriteBatch.Draw(bar,
							new Rectangle((int)(position1.X),
										(int)(position1.Y),
										width1,
										(int)(bar.Height * scale)), 
										new Rectangle(0, 0, (int)(fuel * bar.Width), bar.Height), Color.White);
			spriteBatch.DrawString(font, "FUEL", textPosition1,
								Color.White, 0, Vector2.Zero, scale * 0.8f, SpriteEffects.None, 0);

			spriteBatch.Draw(bar,
							new Rectangle((int)(position2.X),
										(int)(position2.Y),
										width2,
										(int)(bar.Height * scale)),
										new Rectangle(0, 0, (int)(shield * bar.Width), bar.Height), Color.White);
			spriteBatch.DrawString(font, "SHIELDS", textPosition2,
								Color.White, 0, Vector2.Zero, scale * 0.8f, SpriteEffects.None, 0);
		}


		private void DrawRadar()
		{
			spriteBatch.Draw(radar, radarBounds, Color.White);

			for (int i = 0, e = enemies.Count; i < e; i++)
			{
				EnemyComponent enemy = enemies[i];

				spriteBatch.Draw(pixel,
								ConvertToRadarCoordinates(new Vector2(enemy.X, enemy.Y)),
								new Rectangle(0, 0, pixel.Width, pixel.Height),
								Color.White,
								0,
								new Vector2(pixel.Width / 2, pixel.Height / 2),
								scale * 2,
								SpriteEffects.None,
								0);
			}

			spriteBatch.Draw(reddot,
							ConvertToRadarCoordinates(new Vector2(player.X, player.Y)),
							new Rectangle(0, 0, reddot.Width, reddot.Height),
							Color.White,
							0,
							new Vector2(reddot.Width / 2f, reddot.Height / 2f),
							scale * 1,
							SpriteEffects.None,
							0);
		}


		public void Add(EnemyComponent enemy)
		{
			enemies.Add(enemy);
		}
		public void Remove(EnemyComponent enemy)
		{
			enemies.RemoveAt(enemy.instance);
		}


		public override void Draw(GameTime gameTime)
		{
			DrawBars();
			DrawRadar();
			base.Draw(gameTime);
		}


		/// <summary>
		/// Maps a world position proportionally into radarBounds. In a world spanning 0 to 2000 on
		/// X, a ship at 500 lands a quarter of the way across the radar.
		/// </summary>
		private Vector2 ConvertToRadarCoordinates(Vector2 position)
		{
			Vector2 worldLocation = position - new Vector2(world.Bounds.Left, world.Bounds.Top);
			
			float percentX = worldLocation.X / world.Bounds.Width;
			float percentY = worldLocation.Y / world.Bounds.Height;

			return new Vector2(radarBounds.X + radarBounds.Width * percentX,
								radarBounds.Y + radarBounds.Height * percentY);
		}

		/// <summary>
		/// Converts a length in 800-wide units to pixels: on a 1600-wide viewport, 20 becomes 40.
		/// </summary>
		private float ScreenUnitX(float f)
		{
			return Game.GraphicsDevice.Viewport.Width / 800f * f;
		}
		private float ScreenUnitY(float f)
		{
			return Game.GraphicsDevice.Viewport.Height / 640f * f;
		}
	}
}
