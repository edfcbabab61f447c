/*
 * Builds the four touch buttons, sized and placed from the viewport width, and answers button
 * queries by image name. Each button gets its Scale before its own Initialize, because its bounds
 * are fixed there. It is then added to the game's components so it updates and draws itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Star_Miner
{
    class ControlComponent : GameComponent
    {
        List<ButtonComponent> buttons;
        int screenW;
        int screenH;

        public ControlComponent(Game game, int screenWidth, int screenHeight) : base(game)
        {
            screenW = screenWidth;
            screenH = screenHeight;
        }

        public override void Initialize()
        {
            buttons = new List<ButtonComponent>();
            // At an 800-wide viewport the button centres fall at x 100 (left arrow), 196 (right
            // arrow), 700 (shoot) and 596 (boost), all 75 above screenH, since ScreenUnitY(60) is
            // 800 / 640 * 60.
            buttons.Add(new ButtonComponent(Game, "leftarrow", (int)(ScreenUnitX(100f)), screenH - (int)(ScreenUnitY(60))));
            buttons.Add(new ButtonComponent(Game, "rightarrow", (int)(ScreenUnitX(132) + 64 * ScreenUnitX(1f)), screenH - (int)(ScreenUnitY(60))));
            buttons.Add(new ButtonComponent(Game, "shootbutton", (screenW - (int)(ScreenUnitX(100f))), screenH - (int)(ScreenUnitY(60))));
            buttons.Add(new ButtonComponent(Game, "boostbutton", (screenW - (int)(ScreenUnitX(140) + 64 * ScreenUnitX(1f))), screenH - (int)(ScreenUnitY(60))));
            foreach (ButtonComponent b in buttons)
            {
                b.Scale = ScreenUnitX(1f);
                b.Initialize();
                Game.Components.Add(b);
            }
            base.Initialize();
        }

        /// <summary>
        /// Returns the state of the first button, in creation order, whose image name contains the
        /// text; no match gives false.
        /// </summary>
        public bool IsPressed(string button)
        {
            foreach (ButtonComponent b in buttons)
            {
                if (b.ImageName.Contains(button))
                    return b.IsPressed;
            }
            return false;
        }

        private float ScreenUnitX(float f)
        {
            return Game.GraphicsDevice.Viewport.Width / 800f * f;
        }

        /// <summary>
        /// Also scales by the viewport width, but over 640 instead of 800.
        /// </summary>
        private float ScreenUnitY(float f)
        {
            return Game.GraphicsDevice.Viewport.Width / 640f * f;
        }
    }
}
