/*
 * Drives a Minesweeper of 10 by 10 by 10 cells without Game.Run: TestGame calls Initialize, then
 * Update and Draw once per Step, and reads the screen as the texts drawn since the last Clear.
 * Clicks and keys are raised through Control's protected handlers on the window's form, with a
 * Step after each, and the grid is read from a private field, both by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Minesweeper3D;
using Xunit;

/// <summary>Minesweeper driven as Game.Run drives it, frame by frame, reading what it paints.</summary>
class TestGame : Minesweeper
{
    public TestGame(int mines) : base(10, 10, 10, mines)
    {
        // Runs one frame right away, so Screen already holds the first frame's texts when a test
        // reads it.
        Initialize();
        Step();
    }

    public void Step(double seconds = 0)
    {
        // The given seconds are the whole elapsed time of the frame, so Step(1) reports one
        // second, which the clock test reads as "Tempo: 1".
        var time = new GameTime(TimeSpan.FromSeconds(seconds));
        Update(time);
        Draw(time);
    }

    /// <summary>
    /// Texts are kept in the order DrawString added them, so they are joined one per line in that
    /// order.
    /// </summary>
    public string Screen { get { return string.Join("\n", GraphicsDevice.Texts.Select(t => t.Text)); } }

    public Grid Grid
    {
        // Reads the private field by its name, so renaming it makes GetField give null and this
        // getter throw NullReferenceException.
        get { return (Grid)typeof(Minesweeper).GetField("grid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
    }

    /// <summary>
    /// The indices follow the grid's [depth, height, width] order.
    /// </summary>
    public Cell Aimed { get { return Grid.cells[Seli, Selj, Selk]; } }

    /// <summary>Presses the button in one frame and releases it in the next, through the window's events.</summary>
    public void Click(MouseButtons button)
    {
        Send(new MouseEventArgs(button, 1, 0, 0, 0), "OnMouseDown", "OnMouseUp");
    }

    /// <summary>Presses the key in one frame and releases it in the next.</summary>
    public void Press(Keys key)
    {
        Send(new KeyEventArgs(key), "OnKeyDown", "OnKeyUp");
    }

    /// <summary>
    /// Each handler raises the matching form event, which GameWindow records, and the Step after it
    /// lets the game see the press and the release in separate frames.
    /// </summary>
    void Send(EventArgs args, params string[] handlers)
    {
        foreach (var handler in handlers)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Window.Form, new object[] { args });
            Step();
        }
    }

    /// <summary>A new game whose aimed cell has the given number of mines around it.</summary>
    public static TestGame AimedAt(int mines, Func<int, bool> number)
    {
        while (true)
        {
            // Each rejected game is disposed, which closes its form. The returned game is the last
            // one made, so GameWindow.Current, which Keyboard and Mouse read, is on its window.
            var game = new TestGame(mines);
            if (number(game.Aimed.number))
                return game;
            game.Dispose();
        }
    }
}

public class GameTests
{
    [Fact]
    public void StartShowsTimeAndMinesAndAimsAtTheCentre()
    {
        using (var game = new TestGame(100))
        {
            Assert.Equal("Tempo: 0\nMine: 100", game.Screen);
            Assert.Equal(new[] { 5, 7, 0 }, new[] { game.Seli, game.Selj, game.Selk });
        }
    }

    [Fact]
    public void F5InAWindowAwayFromTheCornerRestartsAimingAtItsCentre()
    {
        using (var game = new TestGame(100))
        {
            game.Click(MouseButtons.Right);
            game.Window.Form.Location = new System.Drawing.Point(100, 50);
            game.Press(Keys.F5);
            game.Step();
            Assert.Equal("Tempo: 0\nMine: 100", game.Screen);
            Assert.Equal(new[] { 5, 7, 0 }, new[] { game.Seli, game.Selj, game.Selk });
            // The stub's Mouse state is in client coordinates, so it is compared with half the
            // client size; ClientBounds.Center is in screen coordinates and would differ once the
            // form is moved to (100, 50).
            var mouse = Microsoft.Xna.Framework.Input.Mouse.GetState();
            var window = game.Window.ClientBounds;
            Assert.Equal(new[] { window.Width / 2, window.Height / 2 }, new[] { mouse.X, mouse.Y });
        }
    }

    [Fact]
    public void LeftClickOpensTheAimedCellAndStartsTheClock()
    {
        using (var game = TestGame.AimedAt(100, n => n > 0))
        {
            var cell = game.Aimed;
            game.Click(MouseButtons.Left);
            Assert.True(cell.pressed);
            game.Step(1);
            Assert.StartsWith("Tempo: 1", game.Screen);
        }
    }

    [Fact]
    public void LeftClickOnAMineEndsTheGame()
    {
        using (var game = TestGame.AimedAt(100, n => n == -1))
        {
            game.Click(MouseButtons.Left);
            Assert.Contains("GAME OVER", game.Screen);
        }
    }

    [Fact]
    public void RightClickFlagsTheAimedCell()
    {
        using (var game = new TestGame(100))
        {
            game.Click(MouseButtons.Right);
            Assert.True(game.Aimed.flagged);
            game.Step();
            // One flag takes the count shown from 100 down to 99.
            Assert.Contains("Mine: 99", game.Screen);
        }
    }

    [Fact]
    public void OpeningAllButTheMinesWins()
    {
        using (var game = TestGame.AimedAt(100, n => n >= 0))
        {
            var aimed = game.Aimed;
            // Opens every other safe cell straight through Cell, so the win text may appear only
            // after the last safe cell is opened by the game's own click.
            foreach (Cell cell in game.Grid.cells)
                if (cell != aimed && cell.number >= 0 && !cell.pressed)
                    cell.leftClick();
            game.Step();
            Assert.DoesNotContain("HAI VINTO!", game.Screen);
            game.Click(MouseButtons.Left);
            game.Step();
            Assert.Contains("HAI VINTO!", game.Screen);
        }
    }
}
