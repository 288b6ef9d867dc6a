using System;
using System.Windows.Forms;

namespace FFTA_TextEditor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Has to run before the first form is created, so it stays ahead of Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmFFTATextEditor());
        }
    }
}
