/*
 * Full-screen 3D minesweeper game loop over a grid of cubes. Each Update reads the keyboard and
 * then the mouse; a released button clicks the cell chosen by the previous frame's pick. When that
 * input raises ExplodedException, every cell is revealed and the game ends. After that the camera
 * moves, the text and win state are refreshed, and UpdateCells lays the cells out, counts flags
 * and unpressed cells, ray-picks the cell under the screen centre and sorts all cells by distance.
 * Draw then renders the cells from farthest to nearest, followed by the crosshair and the text.
 * Releasing F5 rebuilds all game state through InitializeLogics.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace Minesweeper3D
{
    public class Minesweeper : Game
    {
        /// <summary>
        /// Only the grid settings are stored here; the board itself is built in InitializeLogics,
        /// so every F5 reset gets a fresh one.
        /// </summary>
        public Minesweeper(int Width, int Height, int Depth, int Mines)
        {
            graphics = new GraphicsDeviceManager(this);

            // The back buffer matches the primary screen, so the full-screen mode runs at the
            // desktop resolution.
            graphics.PreferredBackBufferHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            graphics.PreferredBackBufferWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;

            graphics.PreferMultiSampling = true;
            graphics.IsFullScreen = true;
            Content.RootDirectory = "Content";

            GridWidth = Width;
            GridHeight = Height;
            GridDepth = Depth;
            NumberOfMines = Mines;
            TotalTime = 0;
        }

        /// <summary>
        /// Resets all game state for a new round. The grid must be assigned before Seli, Selj and
        /// Selk, because their setters clamp against its dimensions. Camera must exist before
        /// initializeWorld, which reads Camera.View.
        /// </summary>
        private void InitializeLogics()
        {
            leftButtonDown = false;
            rightButtonDown = false;
            toggleLeftRightButton = false;
            f5Down = false;
            started = false;
            NumberOfFlags = 0;
            NumberOfUnpressedCells = 0;
            toggleSelectNumbers = false;
            toggleNearAlpha = false;
            endGame = false;
            Win = false;
            dx = ButtonState.Released;
            sx = ButtonState.Released;
            grid = new Grid(GridWidth, GridHeight, GridDepth, NumberOfMines);
            // -1 means that no cell is selected.
            Seli = -1;
            Selj = 0;
            Selk = 0;
            // The old cube is disposed on F5 resets, so each reset leaves one cube in use.
            if (cube != null) cube.Dispose();
            cube = new Cube(new Vector3(size), new Vector3(-1, -1, -1), graphics.GraphicsDevice);
            // The camera starts behind the grid on the negative Z side, four times the largest
            // dimension times size away. With size 2 and a largest dimension of 10, it starts at z
            // = -80.
            Camera = new CameraInput(new Vector3(0, 10, -size * System.Math.Max(System.Math.Max(grid.Depth, grid.Height), grid.Width) * 4), this);
            Spacing = 1.1f;
            // Seeds the wheel baseline so that the first UpdateMouse does not treat the whole
            // accumulated wheel value as a scroll.
            previousScrollWheelValue = Mouse.GetState().ScrollWheelValue;
            CellList = new SortedList<float, Cell>(grid.Width * grid.Height * grid.Width);
            Center = Vector2.Zero;
            initializeWorld();
        }

        /// <summary>
        /// XNA's base Initialize runs LoadContent, so the textures and the graphics device are
        /// ready before InitializeLogics builds the cube and the effect.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            InitializeLogics();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            debugFont = Content.Load<SpriteFont>("Debug");
            mineTexture = Content.Load<Texture2D>("-1");
            emptyTexture = Content.Load<Texture2D>("empty");
            emptySelectedTexture = Content.Load<Texture2D>("emptyselected");
            flagTexture = Content.Load<Texture2D>("flag");
            PointerTexture = Content.Load<Texture2D>("pointer");
            // Number textures 0 to 26 are indexed directly by a revealed cell's count, covering
            // every count from 0 up to the 26 neighbours a cube has in 3D.
            textures = new Texture2D[27];
            for (int i = 0; i < textures.Length; i++)
            {
                textures[i] = Content.Load<Texture2D>(i.ToString());
            }
        }

        protected override void UnloadContent()
        {
        }

        public void initializeWorld()
        {
            // 45-degree field of view with the window's aspect ratio. Anything closer than 1 or
            // farther than 300 units is clipped.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, (float)Window.ClientBounds.Width / Window.ClientBounds.Height, 1f, 300f);
            // The previous effect is disposed when this runs again on an F5 reset.
            if (cubeEffect != null) cubeEffect.Dispose();
            cubeEffect = new BasicEffect(GraphicsDevice);

            cubeEffect.World = worldMatrix;


            cubeEffect.View = Camera.View;
            cubeEffect.Projection = projectionMatrix;
            cubeEffect.TextureEnabled = true;

            // Alpha blending lets dimmed cells at 0.2 alpha show the cells behind them. It relies
            // on DrawCells drawing from back to front.
            graphics.GraphicsDevice.BlendState = BlendState.AlphaBlend;

            graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

        }
        /// <summary>
        /// Layout unit for the board: neighbouring cells sit size*2*Spacing apart, and the camera's
        /// start distance scales with it.
        /// </summary>
        private int size = 2;

        protected override void Update(GameTime gameTime)
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                Exit();
            // Running clock since the game began; the displayed time is measured from StartTime,
            // which the first left click sets.
            TotalTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The crosshair sits at the window centre, and UpdateCells casts its picking ray
            // through this point.
            Center = new Vector2(Window.ClientBounds.Width / 2, Window.ClientBounds.Height / 2);
            try
            {
                UpdateKeyboard();
                UpdateMouse();
            }
            catch (ExplodedException)
            {
                // After an explosion every cell is pressed, unflagged and relinked, so the whole
                // board, mines included, is drawn. endGame then freezes the text, stops the win
                // check and stops unlinking.
                foreach (Cell cell in grid.cells)
                {
                    cell.pressed = true;
                    cell.flagged = false;
                    cell.unlinked = false;
                    endGame = true;
                }
            }
            // Camera moves after input, so clicks act on the selection that UpdateCells made in
            // the previous frame.
            Camera.Update(gameTime);
            UpdateText(gameTime);
            UpdateWin();
            UpdateCells();
            base.Update(gameTime);
        }

        /// <summary>
        /// Runs before UpdateCells, so it uses the previous frame's count of unpressed cells.
        /// </summary>
        private void UpdateWin()
        {
            // A win needs the number of unpressed cells to equal the number of mines. With 10
            // mines, exactly 10 covered cells must be left, and no flag may sit on a cell that is
            // not a mine.
            if (!endGame && NumberOfMines - NumberOfUnpressedCells == 0)
            {
                bool WinTemp = true;
                foreach (Cell cell in grid.cells)
                    if (cell.flagged && cell.number != -1)
                        WinTemp = false;
                if (WinTemp)
                {
                    endGame = true;
                    Win = true;
                }
            }
        }

        private void UpdateText(GameTime gameTime)
        {
            if (!endGame)
            {
                if (started)
                    gameText = "Tempo: " + Math.Round((decimal)(TotalTime - StartTime), 2);
                else
                    gameText = "Tempo: 0";
                // Mines left is mines minus flags placed, so it goes negative when there are more
                // flags than mines.
                gameText = gameText + "\nMine: " + (NumberOfMines - NumberOfFlags);
            }
        }

        /// <summary>
        /// Rebuilds the per-frame state in one pass over every cell: position, flag and unpressed
        /// counts, the ray pick, the distance-sorted draw list and unlinking.
        /// </summary>
        private void UpdateCells()
        {
            //Put screen positions into Vector3s for unprojection
            var nearCursor = new Vector3(Center.X, Center.Y, 0);
            var farCursor = new Vector3(Center.X, Center.Y, 1);

            //Unproject naer and far cursor positions to create Ray
            var worldMatrix = Matrix.Identity;
            Vector3 near = GraphicsDevice.Viewport.Unproject(nearCursor, projectionMatrix, Camera.View, worldMatrix);
            Vector3 far = GraphicsDevice.Viewport.Unproject(farCursor, projectionMatrix, Camera.View, worldMatrix);
            // The ray runs from the near plane to the far plane through the screen centre, which
            // is what the crosshair points at.
            var dir = far - near;
            // The counters restart from zero each frame, because they are recounted from scratch
            // below.
            NumberOfFlags = 0;
            NumberOfUnpressedCells = 0;
            dir.Normalize();
            var r = new Ray(near, dir);
            var min = float.MaxValue;
            Seli = -1;    //No box selected

            CellList.Clear();
            for (int i = 0; i < grid.Depth; i++)
            {
                for (int m = 0; m < grid.Height; m++)
                {
                    for (int k = 0; k < grid.Width; k++)
                    {
                        //Reset selection of this cell
                        grid.cells[i, m, k].UnSelect();
                        //update position of this cell
                        Vector3 vec = new Vector3(i * Spacing * size * 2 - (grid.Depth * size), m * Spacing * size * 2 - (grid.Height * size), k * Spacing * size * 2 - (grid.Width * size));
                        grid.cells[i, m, k].Position = vec;
                        //update flags count
                        if (grid.cells[i, m, k].flagged)
                            NumberOfFlags++;
                        //update unpressed cells count
                        if (!grid.cells[i, m, k].pressed)
                            NumberOfUnpressedCells++;

                        // Unlinked cells are never picked. While Space is held, pressed cells are
                        // also skipped so the ray reaches covered cells behind them.
                        if (!grid.cells[i, m, k].unlinked && !(toggleSelectNumbers && grid.cells[i, m, k].pressed))    //Skip selection if unlinked or selectNumber is active and cell was pressed
                        {
                            // Create the bounding box for the current cell
                            BoundingBox box = new BoundingBox(vec + Vector3.One, vec + new Vector3(-size, -size, -size) * 2 + Vector3.One);

                            // If a collision is found...
                            var hit = r.Intersects(box);
                            // Keeps the closest hit along the ray, so the front-most cell under
                            // the crosshair wins.
                            if (hit != null && hit < min)
                            {
                                //..select the cell
                                Seli = i;
                                Selj = m;
                                Selk = k;
                                min = (float)hit;
                            }
                        }

                        //Calculate distance of each box from unprojected clickpoint to sort in sortedlist
                        var distanceVector = vec - near;
                        var distance = distanceVector.Length();
                        // SortedList rejects duplicate keys. Equal distances are nudged by 0.001
                        // until they are unique, so no cell is dropped or throws.
                        while (CellList.ContainsKey(distance))
                            distance += .001f;
                        CellList.Add(distance, grid.cells[i, m, k]);

                        //Try to link revealed cells
                        if (!endGame && !grid.cells[i, m, k].unlinked && (grid.cells[i, m, k].pressed || grid.cells[i, m, k].flagged))
                        {
                            grid.cells[i, m, k].TryUnlink();
                        }
                    }
                }
            }
            // The selection is applied after the loop, because every cell was unselected while the
            // nearest hit was still being searched for.
            if (Seli != -1)
            {
                grid.cells[Seli, Selj, Selk].Select();
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.FromNonPremultiplied(200, 225, 255, 255));
            // The cubes are drawn before the SpriteBatch, so the crosshair and text overlay them.
            DrawCells();
            spriteBatch.Begin();
            spriteBatch.Draw(PointerTexture, newRectangleFromCenterPosition(Center, PointerTexture.Height, PointerTexture.Width), Color.White);
            spriteBatch.DrawString(debugFont, gameText, Vector2.Zero, Color.DarkSlateBlue);
            if (endGame)
                if (!Win)
                    spriteBatch.DrawString(debugFont, "GAME OVER\nF5: Nuova partita\nESC: Esci", Center - new Vector2(300f, 300f), Color.Red);
                else
                    spriteBatch.DrawString(debugFont, "HAI VINTO!\nF5: Nuova partita\nESC: Esci", Center - new Vector2(300f, 300f), Color.Red);
            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Walks CellList from its largest distance key down to its smallest, so farther cubes are
        /// drawn first and the translucent ones blend over what lies behind them.
        /// </summary>
        private void DrawCells()
        {
            for (int i = CellList.Count - 1; i >= 0; i--)
            {
                var pair = CellList.ElementAt(i);
                Cell cell = pair.Value;
                // Pressed cells with zero neighbouring mines, and unlinked cells, are hidden in
                // normal rendering.
                if ((cell.number != 0 || !cell.pressed) && !cell.unlinked)
                {
                    foreach (EffectPass pass in cubeEffect.CurrentTechnique.Passes)
                    {
                        worldMatrix = Matrix.CreateTranslation(cell.Position);

                        cubeEffect.World = worldMatrix;
                        cubeEffect.View = Camera.View;
                        cubeEffect.Projection = projectionMatrix;
                        cubeEffect.Alpha = 1f;
                        cubeEffect.DiffuseColor = Vector3.One;
                        if(cell.unlinked){
                            cubeEffect.Alpha = 0.2f;
                        }
                        if (cell.flagged)
                        {
                            cubeEffect.Texture = flagTexture;
                            // Holding LeftShift dims every flagged or covered cell that is neither
                            // selected nor next to the selection.
                            if (toggleNearAlpha && !cell.nearSelected && !cell.selected)
                                cubeEffect.Alpha = 0.2f;
                        }
                        else if (!cell.pressed)
                        {
                            cubeEffect.Texture = emptyTexture;
                            if (toggleNearAlpha && !cell.nearSelected && !cell.selected)
                                cubeEffect.Alpha = 0.2f;
                        }
                        else if (cell.number >= 0)
                        {
                            cubeEffect.Texture = textures[cell.number];
                            // While Space is held, all revealed numbers are dimmed, which matches
                            // UpdateCells skipping them when picking.
                            if (toggleSelectNumbers)
                                cubeEffect.Alpha = 0.2f;
                            else if (toggleNearAlpha && !cell.nearSelected && !cell.selected)
                                cubeEffect.Alpha = 0.2f;
                        }
                        else if (cell.number == -1)
                            cubeEffect.Texture = mineTexture;
                        // The selected cell gets a reddish tint on top of its texture.
                        if (cell.selected)
                            cubeEffect.DiffuseColor = new Vector3(1, 0.8f, 0.8f);
                        pass.Apply();
                        cube.RenderShape();
                    }
                }
                else
                    if (toggleUnlinked)
                    {
                        //Rendering if unlinked
                        foreach (EffectPass pass in cubeEffect.CurrentTechnique.Passes)
                        {
                            worldMatrix = Matrix.CreateTranslation(cell.Position);

                            cubeEffect.World = worldMatrix;
                            cubeEffect.View = Camera.View;
                            cubeEffect.Projection = projectionMatrix;
                            cubeEffect.Alpha = 1f;
                            cubeEffect.DiffuseColor = Vector3.One;
                            cubeEffect.Texture = textures[cell.number];
                            pass.Apply();
                            cube.RenderShape();
                        }
                    }
            }
        }

        private void UpdateMouse()
        {
            var mouseState = Mouse.GetState();

            // Update spacing 
            Spacing += (mouseState.ScrollWheelValue - previousScrollWheelValue) / 3000.0f;
            previousScrollWheelValue = mouseState.ScrollWheelValue;

            if (mouseState.LeftButton == ButtonState.Pressed)
            {
                // Assigning through the properties lets their setters detect a release and fire
                // the click.
                LeftButtonDown = true;
            }
            else if (mouseState.LeftButton == ButtonState.Released)
            {
                LeftButtonDown = false;
            }

            if (mouseState.RightButton == ButtonState.Pressed)
            {
                RightButtonDown = true;
            }
            else if (mouseState.RightButton == ButtonState.Released)
            {
                RightButtonDown = false;
            }
        }

        /// <summary>
        /// Shift, Control and Space act only while they are held. Escape exits at once.
        /// </summary>
        private void UpdateKeyboard()
        {
            var keyboard = Keyboard.GetState();
            if (keyboard.IsKeyDown(Keys.LeftShift))
            {
                toggleNearAlpha = true;
            }
            else
            {
                toggleNearAlpha = false;
            }
            if (keyboard.IsKeyDown(Keys.LeftControl))
            {
                toggleUnlinked = true;
            }
            else
            {
                toggleUnlinked = false;
            }
            if (keyboard.IsKeyDown(Keys.Space))
            {
                toggleSelectNumbers = true;
            }
            else
            {
                toggleSelectNumbers = false;
            }
            if (keyboard.IsKeyDown(Keys.Escape))
            {
                Exit();
            }
            // F5 acts on release: f5Down latches while the key is held, and the reset runs on the
            // first frame the key is up, so holding F5 resets only once.
            if (keyboard.IsKeyDown(Keys.F5))
            {
                f5Down = true;
            }
            else if (keyboard.IsKeyUp(Keys.F5))
            {
                if (f5Down)
                    InitializeLogics();
                f5Down = false;
            }
        }

        /// <summary>
        /// Click logic runs only on a press-to-release transition. If the left button is still
        /// held, this is a chord and leftRightClick fires. Otherwise a plain rightClick fires on
        /// the selected cell, if there is one.
        /// </summary>
        public bool RightButtonDown
        {
            get { return rightButtonDown; }
            set
            {
                // When RightButtonDown goes from true to false...
                if (rightButtonDown && !value)
                {
                    // The second button released in a chord only clears the chord flag, so it does
                    // not also fire a single click.
                    if (toggleLeftRightButton)
                        toggleLeftRightButton = false;
                    else if (LeftButtonDown)
                    {
                        toggleLeftRightButton = true;
                        if (Seli > -1)
                            grid.cells[Seli, Selj, Selk].leftRightClick();
                    }
                    else
                        if (Seli > -1)
                            grid.cells[Seli, Selj, Selk].rightClick();
                }

                rightButtonDown = value;
            }
        }

        bool leftButtonDown = false;
        bool rightButtonDown = false;
        bool toggleLeftRightButton = false;
        bool f5Down = false;
        bool started = false;
        int GridWidth;
        int GridHeight;
        int GridDepth;
        int NumberOfMines;
        int NumberOfFlags = 0;
        int NumberOfUnpressedCells = 0;
        float TotalTime;
        float StartTime;

        /// <summary>
        /// UpdateMouse sets this before RightButtonDown. If both buttons are released in the same
        /// frame, this setter still sees the right button held and fires the chord. The right
        /// setter then just clears the flag.
        /// </summary>
        public bool LeftButtonDown
        {
            get { return leftButtonDown; }
            set
            {
                // When LeftButtonDown goes from true to false...
                if (leftButtonDown && !value)
                {
                    //If other button was down and and Double click was released
                    if (toggleLeftRightButton)
                        toggleLeftRightButton = false;
                    else if (RightButtonDown)
                    {
                        toggleLeftRightButton = true;
                        if (Seli > -1)
                            grid.cells[Seli, Selj, Selk].leftRightClick();
                    }
                    else
                        if (Seli > -1)
                        {
                            // The first plain left click starts the timer.
                            if (!started)
                            {
                                started = true;
                                StartTime = TotalTime;
                            }
                            grid.cells[Seli, Selj, Selk].leftClick();
                        }
                }

                leftButtonDown = value;
            }
        }

        private float spacing;
        /// <summary>
        /// Clamped to the range 1 to 10, so the wheel cannot make cells overlap or spread without
        /// limit.
        /// </summary>
        public float Spacing
        {
            get { return spacing; }
            set
            {
                if (value < 1) spacing = 1;
                else if (value > 10) spacing = 10;
                else spacing = value;
            }
        }

        private int selj;
        /// <summary>
        /// Height index of the selection, clamped to 0 to Height-1.
        /// </summary>
        public int Selj
        {
            get { return selj; }
            set
            {
                if (value < 0)
                    selj = 0;
                else if (value >= grid.Height)
                    selj = grid.Height - 1;
                else
                    selj = value;
            }
        }
        private Matrix projectionMatrix;
        private Matrix worldMatrix;
        private int seli;
        /// <summary>
        /// Depth index of the selection. It is clamped to -1 to Depth-1, where -1 means that
        /// nothing is selected.
        /// </summary>
        public int Seli
        {
            get { return seli; }
            set
            {
                if (value < -1)
                    seli = -1;
                else if (value >= grid.Depth)
                    seli = grid.Depth - 1;
                else
                    seli = value;
            }
        }
        private int selk;
        /// <summary>
        /// Width index of the selection, clamped to 0 to Width-1.
        /// </summary>
        public int Selk
        {
            get { return selk; }
            set
            {
                if (value < 0)
                    selk = 0;
                else if (value >= grid.Width)
                    selk = grid.Width - 1;
                else
                    selk = value;
            }
        }
        private CameraInput Camera;
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        public ButtonState sx;
        public ButtonState dx;
        private SpriteFont debugFont;
        private string gameText;
        /// <summary>
        /// Cells keyed by distance from the near point of the picking ray, rebuilt each frame for
        /// back-to-front drawing.
        /// </summary>
        private SortedList<float, Cell> CellList;
        private Vector2 Center;
        private Cube cube;
        private BasicEffect cubeEffect;
        private Grid grid;
        private Texture2D[] textures;
        private Texture2D mineTexture;
        private Texture2D emptyTexture;
        private Texture2D emptySelectedTexture;
        private Texture2D flagTexture;
        private int previousScrollWheelValue;
        private Texture2D PointerTexture;
        private bool endGame;
        private bool toggleSelectNumbers;
        private bool toggleNearAlpha;
        private bool toggleUnlinked;
        private bool Win;




        /// <summary>
        /// Disposes the game once the base exit handling has run.
        /// </summary>
        protected override void OnExiting(object sender, EventArgs args)
        {
            base.OnExiting(sender, args);
            Dispose(true);
        }

        /// <summary>
        /// Builds a rectangle centred on the given point. A 32 by 32 rectangle at (960, 540)
        /// becomes (944, 524, 32, 32).
        /// </summary>
        public Rectangle newRectangleFromCenterPosition(Vector2 Center, int Width, int Height)
        {
            return new Rectangle((int)Center.X - (Width / 2), (int)Center.Y - (Height / 2), Width, Height);
        }
    }

    /// <summary>
    /// Update catches this from the input handling and ends the game by revealing every cell.
    /// </summary>
    [Serializable]
    class ExplodedException : Exception
    {
        public ExplodedException() : base() { }
    }
}
