using System;
using System.Linq;

namespace Minesweeper3D
{
    /// <summary>
    /// The field of cells, indexed [depth, height, width]; the mines lie in distinct cells chosen at
    /// random, and every other cell is numbered with the mines among its neighbours.
    /// </summary>
    class Grid
    {
        public Cell[,,] cells;
        public int Width;
        public int Height;
        public int Depth;
        public Grid(int width, int height, int depth, int mines)
        {
            Width = width;
            Height = height;
            Depth = depth;
            cells = new Cell[depth, height, width];
            // Taken from a shuffled list of every cell, so a count of mines as large as the field
            // or larger still ends.
            var random = new Random();
            foreach (int p in Enumerable.Range(0, depth * height * width).OrderBy(p => random.Next()).Take(mines))
                cells[p / (height * width), p / width % height, p % width] = new Cell(-1);
            for (int i = 0; i < depth; i++)
                for (int m = 0; m < height; m++)
                    for (int k = 0; k < width; k++)
                        if (cells[i, m, k] == null)
                            cells[i, m, k] = new Cell(0);
            for (int i = 0; i < depth; i++)
                for (int m = 0; m < height; m++)
                    for (int k = 0; k < width; k++)
                        Link(cells[i, m, k], i, m, k);
        }
        /// <summary>
        /// Fills adjacent[dx+1, dy+1, dz+1] with the cell at [i+dx, m+dy, k+dz], null outside the
        /// field and the cell itself at the centre, and counts the mines among them.
        /// </summary>
        private void Link(Cell cell, int i, int m, int k)
        {
            for (int dx = -1; dx <= 1; dx++)
                for (int dy = -1; dy <= 1; dy++)
                    for (int dz = -1; dz <= 1; dz++)
                    {
                        int x = i + dx, y = m + dy, z = k + dz;
                        if (x < 0 || y < 0 || z < 0 || x >= Depth || y >= Height || z >= Width)
                            continue;
                        cell.adjacent[dx + 1, dy + 1, dz + 1] = cells[x, y, z];
                        if (cell.number != -1 && cells[x, y, z].number == -1)
                            cell.number++;
                    }
        }
    }
}
