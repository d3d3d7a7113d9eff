using System;
using System.Windows.Forms;

namespace Pt2Dcheck
{
    static class Program
    {
        /// <summary>
        /// The main entry point: Pt2Dcheck.exe &lt;workPath&gt; &lt;project&gt; [&lt;httpPrefix&gt;]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args[0], args[1], args.Length > 2 ? args[2] : ""));
        }
    }
}
