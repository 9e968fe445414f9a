/*
 * Starts the RS232 filter configuration tool. It turns on visual styles, builds the window, wraps
 * the window in its presenter and runs the message loop until the window closes.
 */
using System;
using System.Windows.Forms;
using com.lanmeno.telvonia.Presenters.RS232FilterConfig;

namespace RS232FilterConfigApp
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
            // This call has to come before any window is created, which is why the form is built
            // only after it.
            Application.SetCompatibleTextRenderingDefault(false);

            var form = new FormRS232FilterConfig();
            // The presenter is not kept in a variable here. It is built around the form before
            // Application.Run shows the window.
            new RS232FilterConfigPresenter(form);

            Application.Run(form);
        }
    }
}
