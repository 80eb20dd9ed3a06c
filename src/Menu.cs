using System;
using System.Windows.Forms;

namespace Minesweeper3D
{
    /// <summary>
    /// Asks for the grid's width, height and depth and the number of mines, and plays a game with
    /// them; it hides while the game runs and shows again when the game ends.
    /// </summary>
    class Menu : Form
    {
        private NumericUpDown width;
        private NumericUpDown height;
        private NumericUpDown depth;
        private NumericUpDown mines;
        public Menu()
        {
            Text = "Minesweeper3D";
            // Every frame sorts all the cells by distance; past 15 a side that takes too long to play.
            width = AddField("Larghezza", 0, 15, 10);
            height = AddField("Altezza", 1, 15, 10);
            depth = AddField("Profondità", 2, 15, 10);
            mines = AddField("Mine", 3, 999, 100);
            var play = new Button { Text = "Gioca", Left = 110, Top = 130, Width = 100 };
            play.Click += Play;
            Controls.Add(play);
            AcceptButton = play;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(230, 170);
        }
        private NumericUpDown AddField(string label, int row, int maximum, int value)
        {
            Controls.Add(new Label { Text = label, Left = 10, Top = 14 + row * 30, Width = 90 });
            var field = new NumericUpDown { Minimum = 1, Maximum = maximum, Value = value, Left = 110, Top = 10 + row * 30, Width = 100 };
            Controls.Add(field);
            return field;
        }
        private void Play(object sender, EventArgs e)
        {
            // Takes in a number still being typed, as when Enter presses Gioca.
            ValidateChildren();
            Hide();
            new Minesweeper((int)width.Value, (int)height.Value, (int)depth.Value, (int)mines.Value).Run();
            Show();
        }
    }
}
