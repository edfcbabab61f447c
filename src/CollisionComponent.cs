/*
 * Keeps one list per kind of game object, plus the player, and answers overlap queries with circle
 * tests. Two objects touch when the distance between their X, Y centres is less than the sum of
 * their BoundRadius values. Components register through Add, which picks a list by runtime type
 * name and stamps each indexed object's instance with its position. Remove uses that stamp to drop
 * the entry, then shifts the stamps of later entries so each still matches its index. Queries
 * dispatch on the exact class of the asking component and the requested type; any pairing they do
 * not list yields false, a zero vector or 0.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Star_Miner
{
    class CollisionComponent
    {
        /// <summary>
        /// Set by Add and read directly by the laser-to-player test, which therefore needs the
        /// player to be registered.
        /// </summary>
        public PlayerComponent player;
        /// <summary>
        /// Lasers fired by the player; Add sends enemy fire to enemyLasers, split by the
        /// PlayerLaser flag.
        /// </summary>
        public List<LaserComponent> lasers = new List<LaserComponent>();
        public List<AsteroidComponent> asteroids = new List<AsteroidComponent>();
        public List<PlanetComponent> planets = new List<PlanetComponent>();
        public List<SunComponent> suns = new List<SunComponent>();
        public List<EnemyComponent> enemies = new List<EnemyComponent>();
        public List<LaserComponent> enemyLasers = new List<LaserComponent>();
        public List<DiamondComponent> diamonds = new List<DiamondComponent>();

        public CollisionComponent()
        {

        }

        /// <summary>
        /// Empties every list and forgets the player; instance values already stamped on components
        /// are left unchanged.
        /// </summary>
        public void Clear()
        {
            player = null;
            lasers.Clear();
            asteroids.Clear();
            planets.Clear();
            suns.Clear();
            enemies.Clear();
            enemyLasers.Clear();
            diamonds.Clear();
        }

        public void Add(GameComponent component)
        {
            // Matching on the class name stores only these exact classes; any other component
            // passes through unregistered.
            switch(component.GetType().Name)
            {
                case "PlayerComponent":
                    player = component as PlayerComponent;
                    break;
                case "LaserComponent":
                    // The stamp is the count before adding, which is the index the laser receives:
                    // the first player laser gets 0, the next 1.
                    if ((component as LaserComponent).PlayerLaser)
                    {
                        (component as LaserComponent).instance = lasers.Count;
                        lasers.Add(component as LaserComponent);
                    }
                    else
                    {
                        (component as LaserComponent).instance = enemyLasers.Count;
                        enemyLasers.Add(component as LaserComponent);
                    }
                    break;
                case "AsteroidComponent":
                    (component as AsteroidComponent).instance = asteroids.Count;
                    asteroids.Add(component as AsteroidComponent);
                    break;
                case "PlanetComponent":
                    // Planets and suns get no stamp, and Remove has no branch for them, so they
                    // stay listed until Clear.
                    planets.Add(component as PlanetComponent);
                    break;
                case "SunComponent":
                    suns.Add(component as SunComponent);
                    break;
                case "EnemyComponent":
                    (component as EnemyComponent).instance = enemies.Count;
                    enemies.Add(component as EnemyComponent);
                    break;
                case "DiamondComponent":
                    (component as DiamondComponent).instance = diamonds.Count;
                    diamonds.Add(component as DiamondComponent);
                    break;
            }
        }

        /// <summary>
        /// Removal by stored index works only while each instance matches its list position, which
        /// the shifting loops keep true.
        /// </summary>
        public void Remove(GameComponent component)
        {
            if (component.GetType() == typeof(LaserComponent))
            {
                int index = (component as LaserComponent).instance;
                if ((component as LaserComponent).PlayerLaser)
                {
                    // After RemoveAt every later laser slides down one place, so its stamp drops
                    // by one to match.
                    lasers.RemoveAt(index);
                    for (int i = index; i < lasers.Count; i++)
                    {
                        lasers[i].instance--;
                    }
                }
                else
                {
                    enemyLasers.RemoveAt(index);
                    for (int i = index; i < enemyLasers.Count; i++)
                    {
                        enemyLasers[i].instance--;
                    }
                }
            }
            if (component.GetType() == typeof(AsteroidComponent))
            {
                int index = (component as AsteroidComponent).instance;
                // With asteroids stamped 0, 1 and 2, removing 1 moves the old 2 to index 1, and
                // the loop lowers its stamp from 2 to 1.
                asteroids.RemoveAt(index);
                for (int i = index; i < asteroids.Count; i++)
                {
                    asteroids[i].instance--;
                }
            }
            if (component.GetType() == typeof(DiamondComponent))
            {
                int index = (component as DiamondComponent).instance;
                diamonds.RemoveAt(index);
                for (int i = index; i < diamonds.Count; i++)
                {
                    diamonds[i].instance--;
                }
            }
            if (component.GetType() == typeof(EnemyComponent))
            {
                int index = (component as EnemyComponent).instance;
                enemies.RemoveAt(index);
                for (int i = index; i < enemies.Count; i++)
                {
                    enemies[i].instance--;
                }
            }
        }

        /// <summary>
        /// Tests one given pair rather than scanning a list. Only asteroid-to-player and
        /// diamond-to-player are recognised, with the asteroid or diamond passed first.
        /// </summary>
        public bool CheckCollision(GameComponent component1, GameComponent component2)
        {
            // The test is strict: an asteroid of radius 15 at (0, 0) and a player of radius 10 at
            // (20, 15) are 25 apart, equal to the radius sum, so they do not collide.
            if (component1.GetType() == typeof(AsteroidComponent) && component2.GetType() == typeof(PlayerComponent) &&
                Vector2.Distance(new Vector2((component1 as AsteroidComponent).X, (component1 as AsteroidComponent).Y), new Vector2((component2 as PlayerComponent).X, (component2 as PlayerComponent).Y)) < (component1 as AsteroidComponent).BoundRadius + (component2 as PlayerComponent).BoundRadius)
            {
                return true;
            }
            if (component1.GetType() == typeof(DiamondComponent) && component2.GetType() == typeof(PlayerComponent) &&
                Vector2.Distance(new Vector2((component1 as DiamondComponent).X, (component1 as DiamondComponent).Y), new Vector2((component2 as PlayerComponent).X, (component2 as PlayerComponent).Y)) < (component1 as DiamondComponent).BoundRadius + (component2 as PlayerComponent).BoundRadius)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans the list for the requested type and returns true at the first overlap; the asking
        /// component's exact class decides which pairings exist.
        /// </summary>
        public bool CheckCollision(GameComponent component, Type type)
        {
            if (component.GetType() == typeof(PlayerComponent))
            {
                if (type == typeof(AsteroidComponent))
                {
                    foreach (AsteroidComponent a in asteroids)
                    {
                        if (Vector2.Distance(new Vector2((component as PlayerComponent).X, (component as PlayerComponent).Y), new Vector2(a.X, a.Y)) < (component as PlayerComponent).BoundRadius + a.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
                if (type == typeof(PlanetComponent))
                {
                    foreach (PlanetComponent a in planets)
                    {
                        if (Vector2.Distance(new Vector2((component as PlayerComponent).X, (component as PlayerComponent).Y), new Vector2(a.X, a.Y)) < (component as PlayerComponent).BoundRadius + a.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
                if (type == typeof(SunComponent))
                {
                    foreach (SunComponent e in suns)
                    {
                        if (Vector2.Distance(new Vector2((component as PlayerComponent).X, (component as PlayerComponent).Y), new Vector2(e.X, e.Y)) < (component as PlayerComponent).BoundRadius + e.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
                // A player is tested only against enemy lasers, so its own shots never count
                // against it.
                if (type == typeof(LaserComponent))
                {
                    foreach (LaserComponent l in enemyLasers)
                    {
                        if (Vector2.Distance(new Vector2((component as PlayerComponent).X, (component as PlayerComponent).Y), new Vector2(l.X, l.Y)) < (component as PlayerComponent).BoundRadius + l.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
            }

            if (component.GetType() == typeof(EnemyComponent))
            {
                if (type == typeof(AsteroidComponent))
                {
                    foreach (AsteroidComponent a in asteroids)
                    {
                        if (Vector2.Distance(new Vector2((component as EnemyComponent).X, (component as EnemyComponent).Y), new Vector2(a.X, a.Y)) < (component as EnemyComponent).BoundRadius + a.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
                if (type == typeof(SunComponent))
                {
                    foreach (SunComponent e in suns)
                    {
                        if (Vector2.Distance(new Vector2((component as EnemyComponent).X, (component as EnemyComponent).Y), new Vector2(e.X, e.Y)) < (component as EnemyComponent).BoundRadius + e.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
                if (type == typeof(LaserComponent))
                {
                    // An enemy is tested only against the player's lasers.
                    foreach (LaserComponent l in lasers)
                    {
                        if (Vector2.Distance(new Vector2((component as EnemyComponent).X, (component as EnemyComponent).Y), new Vector2(l.X, l.Y)) < (component as EnemyComponent).BoundRadius + l.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
            }

            if (component.GetType() == typeof(LaserComponent))
            {
                // Every asteroid is scanned for any laser here, player's or enemy's, because the
                // asking laser's owner is not checked.
                if (type == typeof(AsteroidComponent))
                {
                    foreach (AsteroidComponent a in asteroids)
                    {
                        if (Vector2.Distance(new Vector2((component as LaserComponent).X, (component as LaserComponent).Y), new Vector2(a.X, a.Y)) < (component as LaserComponent).BoundRadius + a.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
                if (type == typeof(PlayerComponent))
                {
                    // Uses the stored player field instead of a list.
                    if (Vector2.Distance(new Vector2((component as LaserComponent).X, (component as LaserComponent).Y), new Vector2(player.X, player.Y)) < (component as LaserComponent).BoundRadius + player.BoundRadius)
                    {
                        return true;
                    }
                }
                if (type == typeof(EnemyComponent))
                {
                    foreach (EnemyComponent en in enemies)
                    {
                        if (Vector2.Distance(new Vector2((component as LaserComponent).X, (component as LaserComponent).Y), new Vector2(en.X, en.Y)) < (component as LaserComponent).BoundRadius + en.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
            }

            if (component.GetType() == typeof(AsteroidComponent))
            {
                // An asteroid asking about lasers sees player lasers only.
                if (type == typeof(LaserComponent))
                {
                    foreach (LaserComponent l in lasers)
                    {
                        if (Vector2.Distance(new Vector2((component as AsteroidComponent).X, (component as AsteroidComponent).Y), new Vector2(l.X, l.Y)) < (component as AsteroidComponent).BoundRadius + l.BoundRadius)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the centre of the first overlapping asteroid for a player or an enemy, scanning
        /// in list order, so with several overlaps the earliest registered one wins.
        /// </summary>
        public Vector2 GetCollision(GameComponent component, Type type)
        {
            if (component.GetType() == typeof(PlayerComponent))
            {
                if (type == typeof(AsteroidComponent))
                {
                    foreach (AsteroidComponent a in asteroids)
                    {
                        if (Vector2.Distance(new Vector2((component as PlayerComponent).X, (component as PlayerComponent).Y), new Vector2(a.X, a.Y)) < (component as PlayerComponent).BoundRadius + a.BoundRadius)
                        {
                            return new Vector2(a.X, a.Y);
                        }
                    }
                }
            }

            if (component.GetType() == typeof(EnemyComponent))
            {
                if (type == typeof(AsteroidComponent))
                {
                    foreach (AsteroidComponent a in asteroids)
                    {
                        if (Vector2.Distance(new Vector2((component as EnemyComponent).X, (component as EnemyComponent).Y), new Vector2(a.X, a.Y)) < (component as EnemyComponent).BoundRadius + a.BoundRadius)
                        {
                            return new Vector2(a.X, a.Y);
                        }
                    }
                }
            }

            // No hit yields (0, 0), which looks the same as a hit on an asteroid centred at the
            // origin.
            return new Vector2();
        }

        /// <summary>
        /// Returns the Angle of the first overlapping laser from the opposing side: enemy lasers
        /// for the player, and player lasers for anything else, which the else branch reads as an
        /// EnemyComponent.
        /// </summary>
        public float GetLaserCollisionAngle(GameComponent component)
        {
            if (component.GetType() == typeof(PlayerComponent))
            {
                foreach (LaserComponent l in enemyLasers)
                {
                    if (Vector2.Distance(new Vector2((component as PlayerComponent).X, (component as PlayerComponent).Y), new Vector2(l.X, l.Y)) < (component as PlayerComponent).BoundRadius + l.BoundRadius)
                    {
                        return l.Angle;
                    }
                }
            }
            else
            {
                foreach (LaserComponent l in lasers)
                {
                    if (Vector2.Distance(new Vector2((component as EnemyComponent).X, (component as EnemyComponent).Y), new Vector2(l.X, l.Y)) < (component as EnemyComponent).BoundRadius + l.BoundRadius)
                    {
                        return l.Angle;
                    }
                }
            }
            // 0 comes back when nothing overlaps, the same value as a laser whose Angle is 0.
            return 0f;
        }
    }
}
