// Stand-in for the game loop and window of the XNA Framework 4.0 (see README.md): only what
// Minesweeper3D uses. The window is a Windows Forms form; Run drives it with Application.DoEvents
// because it is called from inside the menu's own Application.Run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using XnaKeys = Microsoft.Xna.Framework.Input.Keys;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One }

    public class GameTime
    {
        public GameTime(TimeSpan elapsedGameTime) { ElapsedGameTime = elapsedGameTime; }

        public TimeSpan ElapsedGameTime { get; private set; }
    }

    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphics;
        bool exiting;

        public Game()
        {
            Window = new GameWindow();
            Content = new ContentManager();
        }

        public GameWindow Window { get; private set; }
        public ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get { return graphics.GraphicsDevice; } }

        /// <summary>
        /// Shows the window and calls Update then Draw with the real elapsed time until Exit or the
        /// window is closed; then calls OnExiting, closes the window and returns.
        /// </summary>
        public void Run()
        {
            Initialize();
            Window.Form.Show();
            Window.Form.Activate();
            var clock = Stopwatch.StartNew();
            var last = TimeSpan.Zero;
            while (true)
            {
                Application.DoEvents();
                if (exiting || Window.Form.IsDisposed || !Window.Form.Visible)
                    break;
                var now = clock.Elapsed;
                var gameTime = new GameTime(now - last);
                last = now;
                Update(gameTime);
                Draw(gameTime);
                GraphicsDevice.Present();
                Thread.Sleep(10);
            }
            OnExiting(this, EventArgs.Empty);
            Window.Form.Dispose();
        }

        public void Exit() { exiting = true; }

        /// <summary>Applies the GraphicsDeviceManager's settings to the window, then loads content.</summary>
        protected virtual void Initialize()
        {
            graphics.Apply();
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }
        protected virtual void OnExiting(object sender, EventArgs args) { }

        public void Dispose() { Dispose(true); }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
                Window.Form.Dispose();
        }
    }

    public class GraphicsDeviceManager
    {
        readonly Game game;

        public GraphicsDeviceManager(Game game)
        {
            this.game = game;
            game.graphics = this;
            GraphicsDevice = new GraphicsDevice(game.Window);
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 480;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool PreferMultiSampling { get; set; }
        public bool IsFullScreen { get; set; }

        internal void Apply()
        {
            var form = game.Window.Form;
            if (IsFullScreen)
            {
                form.FormBorderStyle = FormBorderStyle.None;
                form.StartPosition = FormStartPosition.Manual;
                form.Bounds = Screen.PrimaryScreen.Bounds;
            }
            form.ClientSize = new Size(PreferredBackBufferWidth, PreferredBackBufferHeight);
            GraphicsDevice.Viewport = new Viewport(0, 0, form.ClientSize.Width, form.ClientSize.Height);
        }
    }

    /// <summary>The game's window, whose own events give the keyboard's and mouse's state.</summary>
    public class GameWindow
    {
        /// <summary>The window of the game made last, which Keyboard and Mouse read.</summary>
        internal static GameWindow Current;
        internal readonly GameForm Form = new GameForm();
        internal readonly HashSet<XnaKeys> HeldKeys = new HashSet<XnaKeys>();
        internal int MouseX, MouseY, ScrollWheelValue;
        internal bool LeftButton, RightButton;

        internal GameWindow()
        {
            Current = this;
            Form.KeyDown += (sender, e) => HeldKeys.Add(Key(e.KeyCode));
            Form.KeyUp += (sender, e) => HeldKeys.Remove(Key(e.KeyCode));
            Form.MouseMove += (sender, e) => { MouseX = e.X; MouseY = e.Y; };
            Form.MouseWheel += (sender, e) => ScrollWheelValue += e.Delta;
            Form.MouseDown += (sender, e) => SetButton(e.Button, true);
            Form.MouseUp += (sender, e) => SetButton(e.Button, false);
        }

        /// <summary>The client area in screen coordinates.</summary>
        public Rectangle ClientBounds
        {
            get
            {
                var bounds = Form.RectangleToScreen(Form.ClientRectangle);
                return new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        void SetButton(MouseButtons button, bool down)
        {
            if (button == MouseButtons.Left)
                LeftButton = down;
            else if (button == MouseButtons.Right)
                RightButton = down;
        }

        /// <summary>Windows Forms key codes are the same numbers as XNA's, but for the plain
        /// Shift and Control keys, which stand for the left ones.</summary>
        static XnaKeys Key(Keys code)
        {
            if (code == Keys.ShiftKey)
                return XnaKeys.LeftShift;
            if (code == Keys.ControlKey)
                return XnaKeys.LeftControl;
            return (XnaKeys)(int)code;
        }
    }

    /// <summary>Paints the last frame: the clear colour and the texts drawn on it.</summary>
    internal class GameForm : Form
    {
        System.Drawing.Color background = System.Drawing.Color.Black;
        List<PaintedText> texts = new List<PaintedText>();

        public GameForm()
        {
            Text = "Minesweeper3D";
            DoubleBuffered = true;
        }

        public void ShowFrame(System.Drawing.Color background, List<PaintedText> texts)
        {
            this.background = background;
            this.texts = texts;
            Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e) { }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(background);
            foreach (var text in texts)
                using (var brush = new SolidBrush(text.Color))
                    e.Graphics.DrawString(text.Text, text.Font, brush, text.Position);
        }
    }
}
