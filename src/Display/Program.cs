/*
 * Starts the Windows Forms application with visual styles and GDI+ text rendering off, runs
 * MainForm as the main window, and wires its OnApplicationExit handler to the application's exit
 * event.
 */
using System;
using System.Windows.Forms;

namespace Display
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
            Application.SetCompatibleTextRenderingDefault(false);

            MainForm form = new MainForm();
            Application.ApplicationExit += new EventHandler(form.OnApplicationExit);
            Application.Run(form);
        }
    }
}
