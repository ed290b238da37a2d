/*
 * Entry point: runs the Home form on a single-threaded apartment.
 */
using System;
using System.Windows.Forms;

namespace control_inventario_ce
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Home());
        }
    }
}
