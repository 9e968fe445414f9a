using System;
using System.Windows.Forms;

namespace Toolkit.WinForms.Extensions
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action on the thread that owns the control: through Invoke when called from
        /// another thread, directly otherwise.
        /// </summary>
        public static void UIThread(this Control control, Action action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
    }
}
