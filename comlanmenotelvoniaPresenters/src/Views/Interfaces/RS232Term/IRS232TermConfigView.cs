namespace com.lanmeno.telvonia.Views.Interfaces.RS232Term
{
    /// <summary>
    /// Window of the serial terminal tool; the view opens and closes the terminal itself.
    /// </summary>
    public interface IRS232TermConfigView : IConfigAppView
    {
        /// <summary>
        /// Opens the terminal on the port; returns false with the reason in error.
        /// </summary>
        bool DoMyWork(string portName, out string error);

        /// <summary>
        /// Closes the terminal when the window closes.
        /// </summary>
        void UndoMyWork();
    }
}
