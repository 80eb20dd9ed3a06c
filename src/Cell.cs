/*
 * Models one cell of a three-dimensional minesweeper board. number holds the count of neighboring
 * mines, or -1 for a mine, and adjacent holds up to 26 neighbors in a 3x3x3 block whose null slots
 * are skipped. leftClick opens a cell and, for a zero, cascades through leftRightClick into every
 * unpressed neighbor, which can recurse again. Landing on a mine throws ExplodedException out of
 * the whole chain. rightClick toggles flags, TryUnlink marks resolved cells as unlinked, and
 * Select and UnSelect set nearSelected on the neighbors.
 */
using Microsoft.Xna.Framework;

namespace Minesweeper3D
{
    class Cell
    {
        public bool pressed;
        public bool flagged;
        public bool unlinked;
        public bool nearSelected;
        public bool selected;
        public Vector3 Position;
        /// <summary>
        /// The constructor leaves every slot null and every loop skips nulls, so any slot left
        /// unassigned counts as no neighbor.
        /// </summary>
        public Cell[,,] adjacent;
        public int number;
        public Cell(int numberOfAdjacentMines)
        {
            number = numberOfAdjacentMines;
            pressed = false;
            flagged = false;
            nearSelected = true;
            unlinked = false;
            adjacent = new Cell[3, 3, 3];
            Position = new Vector3(0, 0, 0);
        }
        /// <summary>
        /// Returns true when the number of flagged neighbors exactly matches number: with number 2,
        /// two flagged neighbors give true and three give false. A mine, whose number is negative,
        /// always returns true.
        /// </summary>
        public bool checkMines()
        {
            if (number >= 0)
            {
                int flags = 0;
                for (int x = 0; x < 3; x++)
                    for (int y = 0; y < 3; y++)
                        for (int z = 0; z < 3; z++)
                            if (adjacent[x, y, z] != null)
                                if (adjacent[x, y, z].flagged)
                                    flags++;
                return flags == number;
            }
            return true;
        }
        /// <summary>
        /// Chording: only on a pressed cell whose flags match its number, it opens each unpressed
        /// neighbor. Flagged neighbors are ignored inside leftClick, and the result says whether
        /// opening was attempted.
        /// </summary>
        public bool leftRightClick()
        {
            bool succ = false;
            if (pressed == true)
            {
                if (checkMines())
                {
                    for (int x = 0; x < 3; x++)
                        for (int y = 0; y < 3; y++)
                            for (int z = 0; z < 3; z++)
                                if (adjacent[x, y, z] != null)
                                {
                                    // This check, together with leftClick setting pressed before
                                    // it recurses, keeps a zero cascade from revisiting cells.
                                    if (!adjacent[x, y, z].pressed)
                                        adjacent[x, y, z].leftClick();
                                }
                    succ = true;
                }
            }
            return succ;
        }
        public void flag()
        {
            if (!pressed)
            {
                    flagged = true;
            }
        }
        /// <summary>
        /// Clearing unlinked on the neighbors lets TryUnlink re-evaluate them after the flag
        /// changes.
        /// </summary>
        public void unFlag()
        {
            if (!pressed)
            {
                //неподходящая часть, потом она попробует залинковаться, так что
                flagged = false;
                foreach (Cell cell in adjacent)
                    if (cell != null)
                        cell.unlinked = false;
            }
        }
        public void rightClick()
        {
            if (!pressed)
            {
                if (!flagged)
                    flag();
                else unFlag();
            }
            else
            {
                //2 под циклами, важен флагнат ли весь круг
                bool flagged = true;
                // The local flagged shadows the field and stays true only if every unpressed
                // neighbor was already flagged; otherwise this loop adds the missing flags.
                // Example: three unpressed neighbors with one flagged all end up flagged, and a
                // second right click unflags all three.
                foreach (Cell cell in adjacent)
                    if (cell != null)
                        if (!cell.pressed)
                        { 
                            if (!cell.flagged)
                            {
                                flagged = false;
                                cell.flag();
                            }
                        }
                if (flagged)
                    foreach (Cell cell in adjacent)
                        if (cell != null)
                            if (!cell.pressed)
                                cell.unFlag();
            }
        }
        public void leftClick()
        {
                if (!flagged)
                {
                    // pressed is set before the cascade and before the mine check, so a mine stays
                    // pressed while the exception propagates.
                    pressed = true;
                    if (number == 0)
                        leftRightClick();
                    if (number == -1)
                        throw new ExplodedException();
                }
        }
        public void TryUnlink()
        {
            if (!flagged && pressed)
            {
                bool cellLinked = true;
                // A pressed zero skips the neighbor scan, and its final value then comes from
                // checkMines, which is true only with no flagged neighbors.
                if (number == 0 && pressed)
                    unlinked = true;
                else
                {
                    // Any neighbor that is still unpressed, unflagged and not unlinked keeps this
                    // cell linked, and unlinked then keeps its previous value.
                    foreach (Cell cell in adjacent)
                        if (cell != null
                            && !cell.pressed
                            && !cell.flagged
                            && !cell.unlinked)
                        {
                            cellLinked = false;
                            break;
                        }
                }
                if (cellLinked)
                {
                    unlinked = checkMines();
                }
            }
        }
        public void Select()
        {
            foreach (Cell cell in adjacent)
            {
                if (cell != null)
                {
                    cell.nearSelected = true;
                }
            }
            selected = true;
        }
        /// <summary>
        /// This clears nearSelected on every neighbor, including neighbors that another selected
        /// cell also shares.
        /// </summary>
        public void UnSelect()
        {
            foreach (Cell cell in adjacent)
            {
                if (cell != null)
                {
                    cell.nearSelected = false;
                }
            }
            selected = false;
        }
    }
}
