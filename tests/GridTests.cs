/*
 * Checks Grid and Cell on small fields: the shape, links and numbers of a random 4 by 3 by 5 grid
 * with 12 mines, a field asked for more mines than it has cells, and, on a row of five cells whose
 * only mine is the last, opening, flood opening, flagging, opening around a number, and unlinking.
 */
using System;
using Minesweeper3D;
using Xunit;

public class GridTests
{
    [Fact]
    public void GridHoldsItsMinesAndNumbersTheRest()
    {
        var grid = new Grid(4, 3, 5, 12);
        // Width 4, height 3 and depth 5 give the lengths 5, 3 and 4, because the array is indexed
        // depth first.
        Assert.Equal(new[] { 5, 3, 4 }, new[] { grid.cells.GetLength(0), grid.cells.GetLength(1), grid.cells.GetLength(2) });
        int mines = 0;
        for (int i = 0; i < 5; i++)
            for (int m = 0; m < 3; m++)
                for (int k = 0; k < 4; k++)
                {
                    Cell cell = grid.cells[i, m, k];
                    int around = 0;
                    for (int dx = -1; dx <= 1; dx++)
                        for (int dy = -1; dy <= 1; dy++)
                            for (int dz = -1; dz <= 1; dz++)
                            {
                                // Uses the same bounds as Link: entries outside the field must be
                                // null, and the centre entry is the cell itself.
                                bool inside = i + dx >= 0 && i + dx < 5 && m + dy >= 0 && m + dy < 3 && k + dz >= 0 && k + dz < 4;
                                Cell expected = inside ? grid.cells[i + dx, m + dy, k + dz] : null;
                                Assert.Same(expected, cell.adjacent[dx + 1, dy + 1, dz + 1]);
                                if (inside && expected.number == -1)
                                    around++;
                            }
                    // A mine's number is left at -1 by Link, so only the other cells are checked
                    // against the count.
                    if (cell.number == -1)
                        mines++;
                    else
                        Assert.Equal(around, cell.number);
                }
        Assert.Equal(12, mines);
    }

    [Fact]
    public void MoreMinesThanCellsFillsTheGrid()
    {
        // The field has 8 cells, so Take(9) yields all 8 and every cell is a mine.
        var grid = new Grid(2, 2, 2, 9);
        foreach (Cell cell in grid.cells)
            Assert.Equal(-1, cell.number);
    }

    /// <summary>Five cells in a row whose only mine is the last: numbers 0 0 0 1 -1.</summary>
    static Cell[] Row()
    {
        Grid grid;
        // Each new grid puts its one mine in any of the 5 cells, so a try succeeds 1 time in 5.
        do
            grid = new Grid(5, 1, 1, 1);
        while (grid.cells[0, 0, 4].number != -1);
        var row = new Cell[5];
        for (int k = 0; k < 5; k++)
            row[k] = grid.cells[0, 0, k];
        return row;
    }

    [Fact]
    public void LeftClickOnZeroOpensConnectedZerosAndTheirBorder()
    {
        var row = Row();
        // Cells 0 to 2 are zeros, so the flood spreads through them and also opens cell 3,
        // numbered 1, but stops before the mine.
        row[0].leftClick();
        Assert.Equal(new[] { true, true, true, true, false }, Array.ConvertAll(row, c => c.pressed));
    }

    [Fact]
    public void FlaggedCellDoesNotOpenNorLetsTheFloodPass()
    {
        var row = Row();
        row[2].rightClick();
        row[2].leftClick();
        Assert.False(row[2].pressed);
        // Cell 1 is a zero whose flood would open cell 2, but the flag there keeps cells 2 to 4
        // closed.
        row[0].leftClick();
        Assert.Equal(new[] { true, true, false, false, false }, Array.ConvertAll(row, c => c.pressed));
    }

    [Fact]
    public void LeftClickOnMineExplodes()
    {
        var row = Row();
        Assert.Throws<ExplodedException>(() => row[4].leftClick());
    }

    [Fact]
    public void RightClickFlagsAndUnflags()
    {
        var row = Row();
        row[4].rightClick();
        Assert.True(row[4].flagged);
        row[4].rightClick();
        Assert.False(row[4].flagged);

        row[3].leftClick();
        // Cell 3 is open and numbered 1, and right-clicking it flags both closed neighbours; a
        // second right-click takes both flags off.
        row[3].rightClick();
        Assert.True(row[2].flagged && row[4].flagged && !row[3].flagged);
        row[3].rightClick();
        Assert.False(row[2].flagged || row[4].flagged);
    }

    [Fact]
    public void BothButtonsOpenNeighboursOnlyWhenFlagsMatchTheNumber()
    {
        var row = Row();
        // It is false while cell 3 is closed, false with no flags or two flags around its 1, and
        // true with exactly the flag on the mine; it then opens cell 2, a zero, which floods to
        // cells 0 and 1.
        Assert.False(row[3].leftRightClick());
        row[3].leftClick();
        Assert.False(row[3].leftRightClick());
        row[2].flag();
        row[4].flag();
        Assert.False(row[3].leftRightClick());
        row[2].unFlag();
        Assert.True(row[3].leftRightClick());
        Assert.Equal(new[] { true, true, true, true, false }, Array.ConvertAll(row, c => c.pressed));
    }

    [Fact]
    public void OpenedCellUnlinksOnceItsNeighboursAreSettled()
    {
        var row = Row();
        row[3].leftClick();
        row[2].leftClick();
        row[3].TryUnlink();
        // Cell 4 is neither opened nor flagged yet, so cell 3 stays linked until the flag goes on
        // it.
        Assert.False(row[3].unlinked);
        row[4].flag();
        row[3].TryUnlink();
        Assert.True(row[3].unlinked);
    }
}
