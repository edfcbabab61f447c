using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Star_Miner;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StarMiner.Tests
{
    /// <summary>
    /// The one game of the test process, stepped a frame at a time, with the keys and touches that
    /// a player would give it.
    /// </summary>
    public class GameFixture : IDisposable
    {
        internal StarMinerGame Game = new StarMinerGame();
        readonly List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        readonly MethodInfo addTouch = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static, null,
            new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);

        public GameFixture()
        {
            Game.IsFixedTimeStep = false;
            Game.RunOneFrame();
        }

        internal T Service<T>() where T : class
        {
            return Game.Services.GetService(typeof(T)) as T;
        }

        internal void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        internal void Hold(params Keys[] held)
        {
            keys.Clear();
            keys.AddRange(held);
        }

        /// <summary>Holds the keys for the given frames, then lets them go for one.</summary>
        internal void Press(int frames, params Keys[] pressed)
        {
            Hold(pressed);
            Frames(frames);
            Hold();
            Frames(1);
        }

        /// <summary>A finger down on the screen point for a few frames, then lifted.</summary>
        internal void Tap(Point at)
        {
            Finger(TouchLocationState.Pressed, at);
            Frames(3);
            Finger(TouchLocationState.Released, at);
            Frames(2);
        }

        internal void Finger(TouchLocationState state, Point at)
        {
            addTouch.Invoke(null, new object[] { 1, state, at.ToVector2() });
        }

        /// <summary>A fresh game, started the way Restart and the title screen start one.</summary>
        internal PlayerComponent NewGame()
        {
            Hold();
            Game.NewGame();
            Frames(1);
            return Service<PlayerComponent>();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    { }
}
