/*
 * Connects a serial terminal view to the shared configuration-app base presenter. The constructor
 * waits for the view to load, then sets the window title and subscribes the import, export,
 * connect and disconnect handlers. A connect request is passed to the view's DoMyWork, and a
 * refusal or exception is shown as an error dialog. On closing, the presenter records the selected
 * port, saves settings and only then calls UndoMyWork.
 */
using com.lanmeno.telvonia.ConfigModels.RS232Term;
using com.lanmeno.telvonia.Views.Interfaces.RS232Term;
using System;

namespace com.lanmeno.telvonia.Presenters.RS232Term
{
    /// <summary>
    /// Presenter for the serial terminal tool; connecting is handled entirely by the view.
    /// </summary>
    public sealed class RS232TermPresenter : ConfigAppPresenter<IRS232TermConfigView, RS232TermConfigModel>
    {
        public RS232TermPresenter(IRS232TermConfigView view) : base(view)
        {
            // Every other view event is subscribed in the loaded handler, so no handler runs
            // before the view has loaded.
            View.ViewLoaded += View_ViewLoaded;
        }

        protected override void OnViewClosing()
        {
            // The placeholder entry is never stored as the last port, so the next start won't try
            // to reopen it.
            if (View.SelectedSerialPort != "== Select ==")
            {
                View.LastConnectedSerialPort = View.SelectedSerialPort;
            }

            View.SaveSettings();
            // Runs after settings are saved, so whatever UndoMyWork changes does not affect the
            // saved settings.
            View.UndoMyWork();
        }

        protected override void OnSerialPortRefresh(object sender, EventArgs e)
        {
            var selectedPort = View.SelectedSerialPort;
            // IndexOf gives -1 when the selected port is missing from the current list, so the
            // view shows disconnected before the base class refreshes it.
            if (Array.IndexOf(View.SerialPortNames, selectedPort) == -1)
            {
                View.ShowDisconnected();
            }

            base.OnSerialPortRefresh(sender, e);
        }

        private void View_ViewLoaded(object sender, EventArgs e)
        {
            View.SetViewTitle(View.PublisherShort + " - " + View.ProductTitle + " " + View.ToolTitle + " v" + View.Version);

            View.ImportEvent += View_ImportEvent;
            View.ExportEvent += View_ExportEvent;
            View.ConnectEvent += View_ConnectEvent;
            View.DisconnectEvent += View_DisconnectEvent;


            // This flag is cleared after all setup, so loading the view does not count as an edit.
            ViewIsModified = false;
        }

        private void View_ExportEvent(object sender, EventArgs e)
        {
            SaveAs();
        }

        private void View_ImportEvent(object sender, EventArgs e)
        {
            // Nothing is loaded unless the open dialog returns true with a file.
            if (View.SelectFileForOpen(FileDialogFilter, out string file))
            {
                LoadFile(file);
            }
        }

        private void View_DisconnectEvent(object sender, EventArgs e)
        {
            View.ShowDisconnected();
        }

        private void View_ConnectEvent(object sender, EventArgs e)
        {
            try
            {
                // A refused connection is reported with the view's error text.
                if (!ConnectToDevice(View.SelectedSerialPort, out string error))
                {
                    throw new Exception(error);
                }
                View.ShowConnected();
                SetViewStatus("Connected", 2000);
            }
            catch (OperationCanceledException)
            {
                //Suppress Connecting operation canceled
            }
            catch (Exception exception)
            {
                // A blank port name gets a fixed message instead of the exception text, for
                // example when no port was picked.
                string message = string.IsNullOrWhiteSpace(View.SelectedSerialPort) ? "Serial port unavailable." : exception.Message;
                View.ShowErrorDialog(message, "Connection to device failed");
            }
        }

        private bool ConnectToDevice(string portName, out string strError)
        {
            // A false result leaves the view's error text in strError, which the connect handler
            // throws.
            return View.DoMyWork(portName, out strError);
        }

        protected override void CopyModelToView(RS232TermConfigModel model, IRS232TermConfigView view)
        {
            base.CopyModelToView(model, view);
        }

        protected override RS232TermConfigModel CopyViewToModel(IRS232TermConfigView view)
        {
            return base.CopyViewToModel(view);
        }

        /// <summary>
        /// This tool does not show any file state.
        /// </summary>
        protected override void SetViewFileState(string fileName)
        {

        }
    }
}
