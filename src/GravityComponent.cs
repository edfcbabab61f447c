/*
 * Pulls the player or an enemy toward planets and suns by adding to its momentum. Ships call
 * UpdateGravity on themselves each update. Bodies are registered through Add, which sorts them by
 * runtime type name, and Clear forgets them all. Pull is full at a body's surface and falls
 * linearly to zero at its maximum distance, with none at or inside the surface.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Star_Miner
{
	class GravityComponent
	{
		public PlayerComponent player;
		public List<PlanetComponent> planets;
		public List<SunComponent> suns;
		public List<EnemyComponent> enemies;

		/// <summary>
		/// Surface radii subtracted from the centre distance. Suns use half of sunBounds, so both
		/// kinds of surface sit 63 units out.
		/// </summary>
		private int planetBounds = 63;
		private int sunBounds = 126;

		private int planetMaxDistance = 250;
		private int sunMaxDistance = 650;

		private float planetGravity = 0.1f;
		private float sunGravity = 0.6f;

		public GravityComponent()
		{
			planets = new List<PlanetComponent>();
			suns = new List<SunComponent>();
			enemies = new List<EnemyComponent>();
		}


		public void Clear()
		{
			player = null;
			planets.Clear();
			suns.Clear();
			enemies.Clear();
		}


		/// <summary>
		/// Sorts by exact type name, so subclasses and other types are ignored. A later player
		/// replaces the earlier one.
		/// </summary>
		public void Add(GameComponent component)
		{
			switch (component.GetType().Name)
			{
				case "PlanetComponent":
					planets.Add(component as PlanetComponent);
					break;
				case "SunComponent":
					suns.Add(component as SunComponent);
					break;
				case "EnemyComponent":
					enemies.Add(component as EnemyComponent);
					break;
				case "PlayerComponent":
					player = component as PlayerComponent;
					break;
			}
		}


		public void UpdateGravity(PlayerComponent player)
		{
			float distance;

			foreach (PlanetComponent p in planets)
			{
				distance = Vector2.Distance(new Vector2(p.X, p.Y), new Vector2(player.X, player.Y)) - planetBounds;
				if (distance < planetMaxDistance && distance > 0)
				{
					Vector2 direction = new Vector2(p.X, p.Y) - new Vector2(player.X, player.Y);
					direction.Normalize();
					// A planet 188 units away gives distance 125, so f = (1 - 125/250) * 0.1 =
					// 0.05 along the unit vector toward it.
					float f = (1 - (distance / planetMaxDistance)) * planetGravity;
					player.XMomentum += direction.X * f;
					player.YMomentum += direction.Y * f;
				}
			}
			
			foreach (SunComponent s in suns)
			{
				distance = Vector2.Distance(new Vector2(s.X, s.Y), new Vector2(player.X, player.Y)) - sunBounds * 0.5f;
				if (distance < sunMaxDistance && distance > 0)
				{
					Vector2 direction = new Vector2(s.X, s.Y) - new Vector2(player.X, player.Y);
					direction.Normalize();
					// Suns pull six times harder and reach 650 units. At 325 past the surface, f =
					// 0.5 * 0.6 = 0.3.
					float f = (1 - (distance / sunMaxDistance)) * sunGravity;
					player.XMomentum += direction.X * f;
					player.YMomentum += direction.Y * f;
				}
			}
		}


		/// <summary>
		/// Same falloff rules as the player overload, applied to an enemy's momentum.
		/// </summary>
		public void UpdateGravity(EnemyComponent enemy)
		{
			float distance;

			foreach (PlanetComponent p in planets)
			{
				distance = Vector2.Distance(new Vector2(p.X, p.Y), new Vector2(enemy.X, enemy.Y)) - planetBounds;
				if (distance < planetMaxDistance && distance > 0)
				{
					Vector2 direction = new Vector2(p.X, p.Y) - new Vector2(enemy.X, enemy.Y);
					direction.Normalize();
					float f = (1 - (distance / planetMaxDistance)) * planetGravity;
					enemy.XMomentum += direction.X * f;
					enemy.YMomentum += direction.Y * f;
				}
			}

			foreach (SunComponent s in suns)
			{
				distance = Vector2.Distance(new Vector2(s.X, s.Y), new Vector2(enemy.X, enemy.Y)) - sunBounds * 0.5f;
				if (distance < sunMaxDistance && distance > 0)
				{
					Vector2 direction = new Vector2(s.X, s.Y) - new Vector2(enemy.X, enemy.Y);
					direction.Normalize();
					float f = (1 - (distance / sunMaxDistance)) * sunGravity;
					enemy.XMomentum += direction.X * f;
					enemy.YMomentum += direction.Y * f;
				}
			}
		}
	}
}
