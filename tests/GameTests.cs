using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Star_Miner;
using Xunit;

namespace StarMiner.Tests
{
    [Collection("game")]
    public class GameTests
    {
        readonly GameFixture f;
        readonly StarMinerGame game;

        public GameTests(GameFixture fixture)
        {
            f = fixture;
            game = fixture.Game;
        }

        [Fact]
        public void EnterOnTheTitleStartsAGameWithTheShipInTheMiddleOfTheScreen()
        {
            game.ShowTitle();
            f.Frames(2);
            Assert.Null(f.Service<PlayerComponent>());
            f.Press(2, Keys.Enter);
            PlayerComponent player = f.Service<PlayerComponent>();
            ViewComponent view = f.Service<ViewComponent>();
            CollisionComponent collision = f.Service<CollisionComponent>();
            Assert.Equal(new Vector2(player.X, player.Y), view.Center);
            Assert.Single(collision.suns);
            Assert.NotEmpty(collision.planets);
            Assert.NotEmpty(collision.asteroids);
            Assert.NotEmpty(collision.enemies);
            Assert.Equal(4, game.Components.OfType<ButtonComponent>().Count());
            Assert.Single(game.Components.OfType<HUDComponent>());
            Assert.Single(game.Components.OfType<BackgroundComponent>());
        }
    }
}
