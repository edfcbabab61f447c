using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Star_Miner
{
    /// <summary>
    /// Hands out this frame's touches; with TouchPanel.EnableMouseTouchPoint a held left mouse
    /// button counts as one more finger.
    /// </summary>
    class InputManager
    {
        public TouchCollection GetTouches()
        {
            TouchCollection touches = TouchPanel.GetState();
            MouseState mouse = Mouse.GetState();
            // DesktopGL passes no mouse to the TouchPanel, so the mouse's finger is added here.
            if (TouchPanel.EnableMouseTouchPoint && mouse.LeftButton == ButtonState.Pressed)
            {
                List<TouchLocation> fingers = new List<TouchLocation>(touches);
                fingers.Add(new TouchLocation(-1, TouchLocationState.Moved, new Vector2(mouse.X, mouse.Y)));
                touches = new TouchCollection(fingers.ToArray());
            }
            return touches;
        }
    }
}
