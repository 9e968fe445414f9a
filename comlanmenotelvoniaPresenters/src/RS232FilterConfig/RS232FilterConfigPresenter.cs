/*
 * Presents an RS232 filter configuration that is read from and written to a device over a serial
 * port, imported from and exported to files, and shown alongside the device's system log. Most
 * view handlers are subscribed only when the view reports it has loaded, not in the constructor.
 * Export, import and disconnect first go through DevicePendingChanges, which offers to write
 * unsaved edits to the device. A successful connect reads firmware and device type, then loads the
 * configuration. Writes copy the view into a model, wrap it in SCConfigAdv and stamp a checksum.
 */
using com.lanmeno.telvonia.ConfigModels.RS232Filter;
using com.lanmeno.telvonia.Toolkit.Helpers;
using com.lanmeno.telvonia.Views.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.RS232Filter;
using System;
using System.Data;
using System.Linq;

namespace com.lanmeno.telvonia.Presenters.RS232FilterConfig
{
    public sealed class RS232FilterConfigPresenter 
        : ConfigAppPresenter<IRS232FilterConfigView, RS232FilterConfigModel>
    {
        public RS232FilterConfigPresenter(IRS232FilterConfigView view)
            : base(view)
        {
            // Only the load event is hooked here; View_ViewLoaded subscribes the remaining
            // handlers.
            View.ViewLoaded += View_ViewLoaded;
        }

        #region  Overriden Methods
        /// <summary>
        /// Remembers the selected port unless it is the placeholder, then persists settings;
        /// unsaved rule edits are not checked here.
        /// </summary>
        protected override void OnViewClosing()
        {
            if (View.SelectedSerialPort != "== Select ==")
            {    // set LastConnectedSerialPort only when SelectedSerialPort has a valid value
                View.LastConnectedSerialPort = View.SelectedSerialPort;
            }

            View.SaveSettings();
        }

        /// <summary>
        /// On Serial port refresh event, verify if COM port has been disconnected and update
        /// the view accordingly
        /// </summary>
        protected override void OnSerialPortRefresh(object sender, EventArgs e)
        {
            // The selection is checked against the current port names before the base refresh
            // runs; a port missing from the list is treated as unplugged.
            string selectedPort = View.SelectedSerialPort;

            if (Array.IndexOf(View.SerialPortNames, selectedPort) == -1)
            {
                // Disconnect event
                View.ShowDisconnected();
            }

            base.OnSerialPortRefresh(sender, e);
        }

        #endregion

        #region View Event Handling

        private void View_ViewLoaded(object sender, EventArgs e)
        {
            // Builds a title like "Publisher - Product Tool v1.0" from view-supplied parts.
            View.SetViewTitle(View.PublisherShort + " - " + View.ProductTitle + " " + View.ToolTitle + " v" + View.Version);
            View.SaveToDeviceEvent += View_SaveToDeviceEvent;
            View.LoadFromDeviceEvent += View_LoadFromDeviceEvent;
            View.ImportEvent += View_ImportEvent;
            View.ExportEvent += View_ExportEvent;
            View.ConnectEvent += View_ConnectEvent;
            View.DisconnectEvent += View_DisconnectEvent;
            View.EventGetLogs += View_EventGetLogs;
            View.RFDEvent += View_RFDEvent;
            // Cleared after wiring so a freshly loaded view starts with no pending changes.
            ViewIsModified = false;
        }

        private void View_ExportEvent(object sender, EventArgs e)
        {
            // Export continues only when there are no edits, the user declined to save, or the
            // save succeeded; Cancel or a failed save aborts.
            if (!DevicePendingChanges())
                return;

            SaveAs();
            View.SelectTabRules();
        }

        private void View_ImportEvent(object sender, EventArgs e)
        {
            if (!DevicePendingChanges())
                return;

            // Nothing is loaded if the file dialog is dismissed.
            if (View.SelectFileForOpen(FileDialogFilter, out var path))
            {
                LoadFile(path);
                View.SelectTabRules();
            }
        }
        private void View_RFDEvent(object sender, EventArgs e)
        {
            TryResetToFactoryDefaults();
        }

        private void View_EventGetLogs(object sender, EventArgs e)
        {
            // Every event of every log becomes one row; a log type of 0 is labelled Critical and
            // any other value Info.
            var logs = View.GetSystemLog();

            var dataTable = CreateLogDataSource();

            foreach (var log in logs)
            {
                foreach (var logEvent in log.LogEvents)
                {
                    var dataRow = dataTable.NewRow();

                    dataRow[0] = logEvent.EventDateTime;
                    dataRow[1] = log.LogType == 0 ? "Critical" : "Info";
                    // The default text shows the id in two-digit hex, for example id 26 gives
                    // "Unspecified (0x1A)". It is replaced by the enum description when the id is
                    // defined, and a null description becomes an empty string.
                    var ev = string.Format("Unspecified (0x{0:X2})", logEvent.EventId);
                    if (Enum.IsDefined(typeof(EnumLogEvents), (int)logEvent.EventId))
                    {
                        ev = ((EnumLogEvents)logEvent.EventId).GetDescription() ?? "";
                    }
                    dataRow[2] = ev;

                    dataTable.Rows.Add(dataRow);
                }
            }

            dataTable.DefaultView.Sort = "Timestamp DESC";
            // ToTable copies the rows in the view's sort order, so the view receives a table
            // ordered newest first.
            dataTable = dataTable.DefaultView.ToTable();  // Sorted data table

            View.DataSourceLogs = dataTable;

            View.SelectTabLogs();
        }

        /// <summary>
        /// Column order matches the indices 0 to 2 used when filling rows, and the "Timestamp" name
        /// matches the sort expression.
        /// </summary>
        private DataTable CreateLogDataSource()
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.AddRange(new DataColumn[] 
            {
                new DataColumn("Timestamp", typeof(DateTime)),
                new DataColumn("LogType", typeof(string)),
                new DataColumn("Event", typeof(string))
            });

            return dataTable;
        }

        private void View_SaveToDeviceEvent(object sender, EventArgs e)
        {
            SaveToDevice();
        }

        private void View_LoadFromDeviceEvent(object sender, EventArgs e)
        {
            // A cancellation is ignored silently; any other error is shown and the view is
            // switched to disconnected.
            try
            {
                ReadFromDevice();
            }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                View.ShowErrorDialog(ex.Message, "Failed Loading from device on " + View.SelectedSerialPort + ".");
                View.ShowDisconnected();
            }
        }

        private void WriteToDevice()
        {
            SCConfigAdv model = new SCConfigAdv(CopyViewToModel(View));

            // The checksum is computed last, after the incremental number is set, so it is taken
            // over the header as modified.
            model.StFlashHeader.WIncrementalNumber = 1;
            model.StFlashHeader.WCRC = CalcCRC(model);

            if (!View.WriteToDevice(model, out var ex))
            {
                // A failure reported through the out string becomes an exception, which
                // SaveToDevice catches and shows.
                throw new Exception(ex);
            }
        }


        private void View_DisconnectEvent(object sender, EventArgs e)
        {
            if (!DevicePendingChanges())
                return;

            // Reached only after the pending-change gate, so clearing the flag discards edits the
            // user chose not to save.
            ViewIsModified = false;
            View.ShowDisconnected();
        }

        /// <summary>
        /// Adds the bytes as consecutive 16-bit words with wraparound, then inverts the sum; an odd
        /// trailing byte is skipped because the loop runs Length/2 times. On a little-endian host,
        /// bytes 01 00 02 00 give words 1 and 2, sum 3, and the result is 0xFFFC.
        /// </summary>
        private ushort CalcCRC(SCConfigAdv sc)
        {
            ushort sum = 0;

            byte[] rawData = sc.ToByteArray();

            for (int i = 0; i < rawData.Length / 2; i++)
            {
                sum += BitConverter.ToUInt16(rawData, 2 * i);
            }

            return (ushort)~sum;
        }

        private void View_ConnectEvent(object sender, EventArgs e)
        {
            try
            {
                var fwAndType = View.GetFw(View.SelectedSerialPort);

                View.Firmware = fwAndType.fw;
                View.DeviceType = (DeviceTypes)fwAndType.deviceType;

                View.ShowConnected();

                SetViewStatus("Connected", 2000);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception ex)
            {
                // When no port is selected, the exception text is replaced by a fixed message.
                var msg = string.IsNullOrWhiteSpace(View.SelectedSerialPort) ? "Serial port unavailable." : ex.Message;
                View.ShowErrorDialog(msg, "Connection to device failed");
                return;
            }

            // The read follows only a connect that succeeded.
            View_LoadFromDeviceEvent(sender, e);
        }

        // Loads configuration from physical device.
        // Exceptions should be caught by caller function.
        // If there is no device connected, or for any reason a reading error occurs, an exception is
        // throwned with details.
        private void ReadFromDevice()
        {
            // A failed read with an empty error message returns silently and leaves the view
            // unchanged; a non-empty message is thrown for the caller to report.
            if (!View.ReadDeviceData(out var sc, out var errorMsg))
            {
                if (!string.IsNullOrEmpty(errorMsg))
                    throw new Exception(errorMsg);
            }
            else
            {
                // Device data replaces the view contents and clears the modified flag, so the
                // freshly loaded values are not reported as pending changes.
                var model = new RS232FilterConfigModel(sc);
                CopyModelToView(model, View);
                ViewIsModified = false;
                SetViewFileState("");

                View.SelectTabRules();
                View.ShowInfoDialog("All Settings loaded successfully.", "Loading from device");
                SetViewStatus("Data loaded from device", 3000);
            }
        }

        private void TryResetToFactoryDefaults()
        {
            var ynMsg = "This will erase all data from the device.\nProceed?";
            // Nothing is sent to the device unless the user confirms.
            if (!View.ShowYesNoDialog(ynMsg, "Reset to factory defaults"))
                return;

            try
            {
                View.TryResetFactorySettings();
                View.ShowInfoDialog("Device was successfully reset and disconnected.");
                View.ShowDisconnected();
            }
            catch (Exception ex)
            {
                // On failure only the error is shown; the view keeps its current connection state.
                View.ShowErrorDialog("Error: " + ex.Message, "Reset to factory defaults failed.");
            }
        }

        /// <summary>
        /// Returns true when the caller may proceed. No edits, or a No answer, gives true. Cancel
        /// gives false. Yes gives true only if the device write succeeds.
        /// </summary>
        private bool DevicePendingChanges()
        {
            if (!ViewIsModified)
                return true;

            var msg = "Rules have been modified.\nDo you want save changes to device before proceeding?";
            var answer = View.ShowYesNoCancelDialog(msg);

            switch (answer)
            {
                case DialogResult.Cancel:
                    return false;
                case DialogResult.Yes:
                    if (!SaveToDevice())
                        return false;
                    break;
                case DialogResult.No:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the user confirms and the write succeeds. On success the modified
        /// flag is cleared; any write error is shown and yields false.
        /// </summary>
        private bool SaveToDevice()
        {
            var msg = "Device will be overwritten.\nAre you sure you want to preceed?";
            if (!View.ShowYesNoDialog(msg, "Saving to device"))
                return false;

            try
            {
                WriteToDevice();
                ViewIsModified = false;
                SetViewFileState("");
                View.SelectTabRules();

                View.ShowInfoDialog("Rules saved successfully.", "Saving to device");
                SetViewStatus("Rules saved to device", 3000);

                return true;
            }
            catch (Exception ex)
            {
                View.ShowErrorDialog(ex.Message, "Error writing to device.");
                return false;
            }
        }
        #endregion

        #region Copy To and From View/Model
        protected override void CopyModelToView(RS232FilterConfigModel model, IRS232FilterConfigView view)
        {
            base.CopyModelToView(model, view);

            view.ConfigType = model.ConfigType;
            view.ConfigSize = model.ConfigSize;
            // The numeric baud-rate value is shown to the user as the matching SettingsBaudRates
            // description text.
            view.CBR = ((SettingsBaudRates)model.CBR).GetDescription();
            view.KeepAlive = model.KeepAlive;
            view.KeepAliveOut = model.KeepAliveDE;
            view.RulesBlackList = model.BlackListBackend;
            view.RulesWhiteList = model.WhiteListBackend;
        }

        protected override RS232FilterConfigModel CopyViewToModel(IRS232FilterConfigView view)
        {
            RS232FilterConfigModel model = base.CopyViewToModel(view);

            model.ConfigType = view.ConfigType;
            model.ConfigSize = view.ConfigSize;
            // The reverse of CopyModelToView: the description text is mapped back to its enum
            // value and narrowed to ushort.
            model.CBR = (ushort)EnumUtil.GetValueFromDescription<SettingsBaudRates>(view.CBR);
            model.KeepAlive = (int)view.KeepAlive;
            model.KeepAliveDE = (int)view.KeepAliveOut;

            // Both rule lists are cleared before refilling, so the model holds exactly the view's
            // rules with no leftovers from the base.
            model.BlackListBackend.Clear();
            model.WhiteListBackend.Clear();
            model.BlackListBackend.AddRange(view.RulesBlackList);
            model.WhiteListBackend.AddRange(view.RulesWhiteList);

            return model;
        }

        #endregion
    }
}
