using System;
using System.Windows.Forms;

namespace PtDatatablePatcher
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles must be enabled before any window is created, so this stays first.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the form closes; all work happens on this STA thread in event handlers.
            Application.Run(new Form1());
        }
    }
}
