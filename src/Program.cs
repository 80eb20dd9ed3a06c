using System;
using System.Windows.Forms;

namespace Minesweeper3D
{
#if WINDOWS || XBOX
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Menu());
        }
    }
#endif
}
