/*
 * The program's start: opens MainForm on the UI thread.
 */
using System;
using System.Windows.Forms;

namespace DriverToolkitLite
{
    internal static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
