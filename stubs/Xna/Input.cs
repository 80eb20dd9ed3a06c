// Stand-in for the input of the XNA Framework 4.0 (see README.md): only what Minesweeper3D uses,
// read from the events of the game's window.
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>The keys that Minesweeper3D reads, with the numbers of Windows' key codes.</summary>
    public enum Keys
    {
        Space = 32,
        A = 65,
        D = 68,
        E = 69,
        Q = 81,
        S = 83,
        W = 87,
        Escape = 27,
        F5 = 116,
        LeftShift = 160,
        LeftControl = 162,
    }

    public enum ButtonState { Released, Pressed }

    public struct KeyboardState
    {
        readonly HashSet<Keys> held;

        internal KeyboardState(HashSet<Keys> held) { this.held = held; }

        public bool IsKeyDown(Keys key) { return held.Contains(key); }
        public bool IsKeyUp(Keys key) { return !held.Contains(key); }
    }

    public static class Keyboard
    {
        public static KeyboardState GetState()
        {
            return new KeyboardState(new HashSet<Keys>(GameWindow.Current.HeldKeys));
        }
    }

    public struct MouseState
    {
        public int X;
        public int Y;
        public ButtonState LeftButton;
        public ButtonState RightButton;
        public int ScrollWheelValue;
    }

    public static class Mouse
    {
        public static MouseState GetState()
        {
            var window = GameWindow.Current;
            return new MouseState
            {
                X = window.MouseX,
                Y = window.MouseY,
                LeftButton = window.LeftButton ? ButtonState.Pressed : ButtonState.Released,
                RightButton = window.RightButton ? ButtonState.Pressed : ButtonState.Released,
                ScrollWheelValue = window.ScrollWheelValue,
            };
        }

        /// <summary>Moves the pointer to a point of the game window's client area.</summary>
        public static void SetPosition(int x, int y)
        {
            var window = GameWindow.Current;
            window.MouseX = x;
            window.MouseY = y;
            Cursor.Position = window.Form.PointToScreen(new System.Drawing.Point(x, y));
        }
    }

    public struct GamePadButtons
    {
        public ButtonState Back;
    }

    /// <summary>No pad is ever connected.</summary>
    public struct GamePadState
    {
        public GamePadButtons Buttons;
    }

    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex) { return new GamePadState(); }
    }
}
