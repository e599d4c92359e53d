/*
 * Entry point: runs FormMain on a single-threaded apartment thread until the form closes.
 */
using System;
using System.Windows.Forms;

namespace ExtratorCustomizados
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FormMain());
        }
    }
}
