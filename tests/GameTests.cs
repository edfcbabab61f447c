/*
 * Drives the game through its fixture and asserts on public state: player, enemy and world fields,
 * the service registry, the component list and the back buffer's pixels. Each test starts a game,
 * places asteroids, enemies or diamonds by the ship, runs frames with keys or touches held, and
 * then checks momentum, fuel, shields, sound state or which components remain. Added counts the
 * components of one type that join the game during a block of frames. One test instead launches
 * the built program as a separate process and uses xdotool to press Escape in its window.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Star_Miner;
using Xunit;

namespace StarMiner.Tests
{
    /// <summary>
    /// One test a job of the game, each on a fresh game. The level keeps the middle of the world
    /// clear, so what a test places by the ship there is all that acts on it.
    /// </summary>
    [Collection("game")]
    public class GameTests
    {
        /// <summary>
        /// Set once from the injected fixture; every test reaches the game, input and frame
        /// stepping through it.
        /// </summary>
        readonly GameFixture f;
        readonly StarMinerGame game;

        public GameTests(GameFixture fixture)
        {
            f = fixture;
            game = fixture.Game;
        }

        /// <summary>
        /// Counts components of type T added to the game while run executes, by subscribing to
        /// ComponentAdded only for that call; components added before or after are not counted.
        /// </summary>
        int Added<T>(Action run)
        {
            int count = 0;
            EventHandler<GameComponentCollectionEventArgs> added = (s, e) => { if (e.GameComponent is T) count++; };
            game.Components.ComponentAdded += added;
            run();
            // Unsubscribed so later tests and later calls do not keep incrementing a stale
            // counter.
            game.Components.ComponentAdded -= added;
            return count;
        }

        /// <summary>
        /// Adds the component to the game's collection and hands back the same instance, so callers
        /// can keep a reference to it.
        /// </summary>
        T Place<T>(T component) where T : IGameComponent
        {
            game.Components.Add(component);
            return component;
        }

        /// <summary>
        /// The float position is cast to int, which truncates toward zero, e.g. 412.7 becomes 412.
        /// </summary>
        AsteroidComponent Asteroid(float x, float y)
        {
            return Place(new AsteroidComponent(game, game.Content.Load<Texture2D>("asteroid"), (int)x, (int)y));
        }

        EnemyComponent Enemy(float x, float y)
        {
            EnemyComponent enemy = new EnemyComponent(game, (int)x, (int)y);
            // The enemy gets the game's only WorldComponent before it is added; Single throws if
            // the game holds none or more than one.
            enemy.SetWorld(game.Components.OfType<WorldComponent>().Single());
            return Place(enemy);
        }

        [Fact]
        public void EnterOnTheTitleStartsAGameWithTheShipInTheMiddleOfTheScreen()
        {
            game.ShowTitle();
            f.Frames(2);
            Assert.Null(f.Service<PlayerComponent>());
            f.Press(2, Keys.Enter);
            PlayerComponent player = f.Service<PlayerComponent>();
            CollisionComponent collision = f.Service<CollisionComponent>();
            // The view centre is compared with the ship position truncated to whole pixels.
            Assert.Equal(new Vector2((int)player.X, (int)player.Y), f.Service<ViewComponent>().Center);
            // Index 240 * 800 + 400 in the 800-wide back buffer is the pixel at x 400, y 240, the
            // middle of an 800 by 480 screen.
            Assert.Equal(new Color(0xc0, 0xc8, 0xd0), Screen()[240 * 800 + 400]);
            Assert.Single(collision.suns);
            Assert.NotEmpty(collision.planets);
            Assert.NotEmpty(collision.asteroids);
            Assert.NotEmpty(collision.enemies);
            // The four buttons are the on-screen touch controls; 100 and 596 at y 405 are two of
            // them in TheOnScreenButtonsAnswerATouch.
            Assert.Equal(4, game.Components.OfType<ButtonComponent>().Count());
            Assert.Single(game.Components.OfType<HUDComponent>());
            Assert.Single(game.Components.OfType<BackgroundComponent>());
        }

        [Fact]
        public void TheProgramOpensItsWindowAndEscapeOnTheTitleEndsIt()
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "StarMiner.dll") { WorkingDirectory = AppContext.BaseDirectory };
            using (Process program = Process.Start(start))
            {
                try
                {
                    // Waits for a visible window owned by the launched process and keeps the first
                    // window id from xdotool's newline-separated output.
                    string window = Xdotool("search --sync --onlyvisible --pid " + program.Id).Trim().Split('\n')[0];
                    Xdotool("windowfocus --sync " + window);
                    // The key is held for 0.3 seconds, so at least one game update sees it down
                    // before it is released.
                    Xdotool("keydown Escape sleep 0.3 keyup Escape");
                    // Allows 20 seconds for the program to exit, and expects exit code 0 from
                    // leaving the title.
                    Assert.True(program.WaitForExit(20000));
                    Assert.Equal(0, program.ExitCode);
                }
                finally
                {
                    // Kills a program that is still running when an assertion fails, so it does
                    // not outlive the test.
                    if (!program.HasExited)
                        program.Kill();
                }
            }
        }

        static string Xdotool(string arguments)
        {
            // Runs xdotool under timeout 20, so a search that never finds a window ends with a
            // non-zero exit and fails the assertion below.
            using (Process xdotool = Process.Start(new ProcessStartInfo("timeout", "20 xdotool " + arguments) { RedirectStandardOutput = true }))
            {
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                Assert.Equal(0, xdotool.ExitCode);
                return output;
            }
        }

        [Fact]
        public void UpThrustsTheShipAlongItsHeadingAtOneFuelAFrameAndTheViewFollows()
        {
            PlayerComponent player = f.NewGame();
            float y = player.Y;
            f.Hold(Keys.Up);
            f.Frames(10);
            // Fuel starts at 4000 and falls by one per thrusting frame: 4000 - 10 = 3990.
            Assert.Equal(3990, player.Fuel);
            Assert.True(player.Y < y);
            // At the starting heading thrust moves only Y, so horizontal momentum stays zero to
            // three decimals.
            Assert.Equal(0, player.XMomentum, 3);
            Assert.Equal((int)player.Y, f.Service<ViewComponent>().Center.Y);
            f.Hold(Keys.Left);
            f.Frames(4);
            // Four frames of Left turn the ship to -0.2 radians, 0.05 per frame.
            Assert.Equal(-0.2f, player.Angle, 3);
        }

        [Fact]
        public void DownThrustsBackwardsMomentumDecaysAndThereIsNoThrustWithoutFuel()
        {
            PlayerComponent player = f.NewGame();
            f.Press(5, Keys.Down);
            float momentum = player.YMomentum;
            Assert.True(momentum > 0);
            f.Frames(10);
            Assert.True(player.YMomentum < momentum);
            // Fuel and momentum are zeroed together, so any Y momentum afterwards could only come
            // from thrust.
            player.Fuel = 0;
            player.YMomentum = 0;
            f.Press(5, Keys.Up);
            Assert.Equal(0, player.YMomentum);
        }

        [Fact]
        public void TheWorldsEdgeStopsTheShip()
        {
            PlayerComponent player = f.NewGame();
            WorldComponent world = game.Components.OfType<WorldComponent>().Single();
            player.X = world.Bounds.Left + 20;
            player.XMomentum = -20;
            f.Frames(1);
            // Starting 20 past the left edge with momentum -20, the ship is expected to end 18
            // past the edge with its X momentum zeroed.
            Assert.Equal(world.Bounds.Left + 18, player.X);
            Assert.Equal(0, player.XMomentum);
        }

        [Fact]
        public void APlanetPullsTheShipWithinItsRangeOnly()
        {
            PlayerComponent player = f.NewGame();
            PlanetComponent planet = f.Service<CollisionComponent>().planets[0];
            // At the 63 offset plus 100 the planet is in range and pulls toward +X; at the offset
            // plus 300 it must not pull at all.
            planet.X = (int)player.X + 63 + 100;
            planet.Y = (int)player.Y;
            f.Frames(1);
            Assert.True(player.XMomentum > 0);
            player.XMomentum = 0;
            planet.X = (int)player.X + 63 + 300;
            f.Frames(1);
            Assert.Equal(0, player.XMomentum);
        }

        [Fact]
        public void TheSunPullsAnEnemyOnScreen()
        {
            PlayerComponent player = f.NewGame();
            EnemyComponent enemy = Enemy(player.X, player.Y - 150);
            SunComponent sun = f.Service<CollisionComponent>().suns[0];
            // The sun sits 400 to the left on the enemy's row, so any pull shows as negative X
            // momentum.
            sun.X = (int)player.X - 400;
            sun.Y = (int)player.Y - 150;
            f.Frames(2);
            Assert.True(enemy.XMomentum < 0);
        }

        [Fact]
        public void SpaceFiresAlongTheHeadingAtMostEverySixteenFramesAndLasersLeaveWithTheView()
        {
            PlayerComponent player = f.NewGame();
            // A heading of PiOver2 points along +X, so the laser must be to the right of the ship
            // on the same Y.
            player.Angle = MathHelper.PiOver2;
            f.Hold(Keys.Space);
            f.Frames(3);
            LaserComponent laser = game.Components.OfType<LaserComponent>().Single();
            Assert.True(laser.X > player.X);
            Assert.Equal(player.Y, laser.Y);
            // The first shot falls within the first three frames; in the next 26 frames exactly
            // one more may be added, as shots are at least 16 frames apart.
            Assert.Equal(1, Added<LaserComponent>(() => f.Frames(26)));
            f.Hold();
            // With Space released, thirty frames let the lasers fly off the view, after which they
            // must be gone from both the game and the collision lists.
            f.Frames(30);
            Assert.Empty(game.Components.OfType<LaserComponent>());
            Assert.Empty(f.Service<CollisionComponent>().lasers);
        }

        [Fact]
        public void TheFifthHitExplodesAnAsteroid()
        {
            PlayerComponent player = f.NewGame();
            AsteroidComponent asteroid = Asteroid(player.X, player.Y - 60);
            CollisionComponent collision = f.Service<CollisionComponent>();
            f.Hold(Keys.Space);
            int shots = Added<LaserComponent>(() =>
            {
                // Fires until the asteroid leaves the collision list, capped at 200 frames so a
                // missed target fails the assertion instead of looping forever.
                for (int i = 0; i < 200 && collision.asteroids.Contains(asteroid); i++)
                    f.Frames(1);
            });
            f.Hold();
            Assert.Equal(5, shots);
            // The asteroid is out of the collision list but still a component while it explodes;
            // 40 frames later it is removed.
            Assert.Contains(asteroid, game.Components);
            f.Frames(40);
            Assert.DoesNotContain(asteroid, game.Components);
        }

        /// <summary>Always draws the lowest number, so every exploding asteroid drops a diamond.</summary>
        class LowestRandom : Random
        {
            public override int Next(int minValue, int maxValue)
            {
                return minValue;
            }
        }

        [Fact]
        public void AnExplodingAsteroidDropsADiamondWhenTheOneInThreeDrawHits()
        {
            PlayerComponent player = f.NewGame();
            Random random = f.Service<Random>();
            // The Random service is swapped only while the asteroid is created and placed, then
            // the original is put back so other components keep their normal draws.
            game.Services.RemoveService(typeof(Random));
            game.Services.AddService(typeof(Random), new LowestRandom());
            Asteroid(player.X, player.Y - 60);
            game.Services.RemoveService(typeof(Random));
            game.Services.AddService(typeof(Random), random);
            f.Hold(Keys.Space);
            // A hundred frames of firing give the five hits, and the forced draw must yield
            // exactly one diamond.
            int diamonds = Added<DiamondComponent>(() => f.Frames(100));
            f.Hold();
            Assert.Equal(1, diamonds);
        }

        [Fact]
        public void FlyingIntoADiamondCollectsItAndAnUncollectedOneVanishesAfter500Updates()
        {
            PlayerComponent player = f.NewGame();
            // The first diamond sits 20 from the ship and is touched at once; the second, 300
            // away, is never reached.
            DiamondComponent collected = Place(new DiamondComponent(game, (int)player.X + 20, (int)player.Y));
            DiamondComponent left = Place(new DiamondComponent(game, (int)player.X + 300, (int)player.Y));
            f.Frames(1);
            Assert.Equal(1, player.Diamonds);
            Assert.DoesNotContain(collected, game.Components);
            // After 1 + 498 = 499 updates the diamond remains; the 500th update removes it from
            // the game and from the collision list.
            f.Frames(498);
            Assert.Contains(left, game.Components);
            f.Frames(1);
            Assert.DoesNotContain(left, game.Components);
            Assert.Empty(f.Service<CollisionComponent>().diamonds);
        }

        [Fact]
        public void TouchingAPlanetTradesDiamondsForFuelAndShieldsCappedAtFull()
        {
            PlayerComponent player = f.NewGame();
            PlanetComponent planet = f.Service<CollisionComponent>().planets[0];
            planet.X = (int)player.X + 50;
            planet.Y = (int)player.Y;
            player.Diamonds = 3;
            player.Fuel = 3900;
            player.Shields = 100;
            f.Frames(1);
            // Three diamonds are spent on one touch: fuel 3900 is capped at 4000, and shields rise
            // from 100 to 145.
            Assert.Equal(0, player.Diamonds);
            Assert.Equal(4000, player.Fuel);
            Assert.Equal(145, player.Shields);
        }

        [Fact]
        public void AnAsteroidBouncesTheShipAndCostsShieldsAndTheSunDrainsThem()
        {
            PlayerComponent player = f.NewGame();
            player.XMomentum = 5;
            f.Frames(1);
            AsteroidComponent asteroid = Asteroid(player.X + 30, player.Y);
            f.Frames(1);
            // One asteroid contact costs 10 of the 300 full shields and reverses the ship's +X
            // momentum.
            Assert.Equal(290, player.Shields);
            Assert.True(player.XMomentum < 0);
            // Dropping the asteroid from the collision list stops further contacts, so only the
            // sun acts on the ship from here.
            f.Service<CollisionComponent>().asteroids.Remove(asteroid);
            SunComponent sun = f.Service<CollisionComponent>().suns[0];
            sun.X = (int)player.X;
            sun.Y = (int)player.Y + 70;
            f.Frames(10);
            // Ten frames 70 below the sun cost another 10 shields, from 290 to 280.
            Assert.Equal(280, player.Shields);
        }

        [Fact]
        public void AtZeroShieldsTheShipExplodesAndTheGameGoesBackToTheTitle()
        {
            PlayerComponent player = f.NewGame();
            // The touch point on the thrust button is held through the death, so a touch still
            // down at the title must not start a new game.
            Point boost = new Point(596, 405);
            f.Finger(TouchLocationState.Pressed, boost);
            player.Shields = 0;
            f.Frames(2);
            Assert.True(player.IsDead);
            Assert.NotNull(f.Service<PlayerComponent>());
            // The player service stays while the ship explodes and is gone 37 frames after shields
            // reach zero.
            f.Frames(35);
            Assert.Null(f.Service<PlayerComponent>());
            f.Frames(5);
            Assert.Null(f.Service<PlayerComponent>());
            // Only a release followed by a fresh tap on the same point starts a new game.
            f.Finger(TouchLocationState.Released, boost);
            f.Frames(2);
            f.Tap(boost);
            Assert.NotNull(f.Service<PlayerComponent>());
        }

        [Fact]
        public void AnEnemyOnScreenTurnsToTheShipFiresAndItsLaserPushesAndHurtsTheShip()
        {
            PlayerComponent player = f.NewGame();
            EnemyComponent enemy = Enemy(player.X + 100, player.Y);
            f.Frames(10);
            // An enemy 100 to the right of the ship turns to -0.5 radians in ten frames, 0.05 per
            // frame.
            Assert.Equal(-0.5f, enemy.Angle, 3);
            f.Frames(60);
            Assert.True(player.Shields < 300);
            Assert.True(player.XMomentum < 0);
        }

        [Fact]
        public void AnEnemyOffScreenWaits()
        {
            PlayerComponent player = f.NewGame();
            // At 600 to the right the enemy is off the 800-wide view, so its heading must stay
            // zero.
            EnemyComponent enemy = Enemy(player.X + 600, player.Y);
            f.Frames(10);
            Assert.Equal(0, enemy.Angle);
        }

        [Fact]
        public void AsteroidsAndPlayerLasersHurtAnEnemyUntilItExplodes()
        {
            PlayerComponent player = f.NewGame();
            EnemyComponent enemy = Enemy(player.X + 150, player.Y);
            AsteroidComponent asteroid = Asteroid(enemy.X, enemy.Y + 30);
            f.Frames(1);
            // One asteroid contact leaves the enemy with 90 shields.
            Assert.Equal(90, enemy.Shields);
            f.Service<CollisionComponent>().asteroids.Remove(asteroid);
            enemy.Shields = 20;
            player.Angle = MathHelper.PiOver2;
            // Huge shields keep the ship alive under the enemy's return fire, so only the enemy
            // can die in the loop.
            player.Shields = 100000;
            f.Hold(Keys.Space);
            // Capped at 400 frames, so an enemy that never dies fails the assertion instead of
            // hanging the test.
            for (int i = 0; i < 400 && !enemy.IsDead; i++)
                f.Frames(1);
            f.Hold();
            Assert.True(enemy.IsDead);
            Assert.DoesNotContain(enemy, f.Service<CollisionComponent>().enemies);
        }

        Color[] Screen()
        {
            Color[] pixels = new Color[800 * 480];
            // Reads the back buffer as last drawn, sized for an 800 by 480 screen.
            game.GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        [Fact]
        public void TheHudBarsFollowFuelAndShieldsAndTheRadarPlacesTheShip()
        {
            PlayerComponent player = f.NewGame();
            player.Fuel = 2000;
            player.X = 1000;
            f.Frames(2);
            Color[] screen = Screen();
            Color bar = new Color(0x40, 0xc0, 0x40);
            // Row 33 is the fuel bar: 2000 of 4000 fuel gives 100 of its 200 pixels, while row 43,
            // full shields, shows all 200.
            Assert.Equal(100, Enumerable.Range(0, 800).Count(x => screen[33 * 800 + x] == bar));
            Assert.Equal(200, Enumerable.Range(0, 800).Count(x => screen[43 * 800 + x] == bar));
            Color dot = new Color(0xff, 0x20, 0x20);
            // Takes the first red pixel in row-major order and keeps its column.
            int dotX = Enumerable.Range(0, 800 * 480).First(i => screen[i] == dot) % 800;
            // With the ship at X 1000 the radar dot is expected at column 690, within four pixels
            // either way.
            Assert.InRange(dotX, 660 + 30 - 4, 660 + 30 + 4);
        }

        [Fact]
        public void EscapePausesAndTheMenuResumesRestartsOrGoesToTheTitle()
        {
            PlayerComponent player = f.NewGame();
            EnemyComponent enemy = Enemy(player.X + 100, player.Y);
            // The enemy's thrust sound is started by hand so the pause can be seen to stop it.
            enemy.thrust.Play();
            f.Press(2, Keys.Escape);
            f.Hold(Keys.Up);
            f.Frames(5);
            // While paused, holding Up neither thrusts nor spends fuel.
            Assert.Equal(4000, player.Fuel);
            Assert.NotEqual(SoundState.Playing, player.Engine.State);
            Assert.Equal(SoundState.Stopped, enemy.thrust.State);
            // The pause menu's items lie at y 192, 288 and 384: resume, restart and back to the
            // title.
            f.Tap(new Point(400, 192));
            f.Frames(5);
            Assert.True(player.Fuel < 4000);
            f.Press(2, Keys.Escape);
            f.Tap(new Point(400, 288));
            // Restart builds a new player, not the paused one.
            Assert.NotSame(player, f.Service<PlayerComponent>());
            f.Press(2, Keys.Escape);
            f.Tap(new Point(400, 384));
            Assert.Null(f.Service<PlayerComponent>());
        }

        [Fact]
        public void TheOnScreenButtonsAnswerATouch()
        {
            PlayerComponent player = f.NewGame();
            f.Tap(new Point(100, 405));
            // The left button at x 100 turns the ship to a negative angle, and the button at x 596
            // thrusts.
            Assert.True(player.Angle < 0);
            f.Tap(new Point(596, 405));
            Assert.True(player.Fuel < 4000);
        }

        [Fact]
        public void EachPressOfF4SwitchesFullScreen()
        {
            f.NewGame();
            GraphicsDeviceManager graphics = f.Service<GraphicsDeviceManager>();
            f.Press(4, Keys.F4);
            Assert.True(graphics.GraphicsDevice.PresentationParameters.IsFullScreen);
            f.Press(4, Keys.F4);
            Assert.False(graphics.GraphicsDevice.PresentationParameters.IsFullScreen);
        }

        [Fact]
        public void TheEngineHumsAndThrustSoundsWhileUpIsHeld()
        {
            PlayerComponent player = f.NewGame();
            f.Frames(1);
            Assert.Equal(SoundState.Playing, player.Engine.State);
            f.Hold(Keys.Up);
            f.Frames(2);
            // Holding Up plays the thrust sound over the engine hum, and releasing it stops the
            // thrust sound.
            Assert.Equal(SoundState.Playing, player.Thrust.State);
            f.Press(1);
            Assert.Equal(SoundState.Stopped, player.Thrust.State);
        }
    }
}
