/*
 * Connects a USB filter rule editor to a device on a serial port and moves rule lists between the
 * view, files and the device. On load it sets the title, picks a usb.ids file (a cached download
 * or the bundled one) and only then subscribes to the view's device, file, log and password
 * events. Writing packs the view's deny and allow lists into a DPPConfigAdv image with a checksum;
 * reading turns the occupied slots of the image back into rule items. Password prompts can restart
 * a connect or a read by recursion. ViewIsModified is shared state: saves and loads clear it, and
 * DevicePendingChanges checks it before a disconnect or a factory reset.
 */
using com.lanmeno.telvonia.ConfigModels.USBFilter;
using com.lanmeno.telvonia.Views.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.USBFilter;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using com.lanmeno.telvonia.Toolkit.Helpers;

namespace com.lanmeno.telvonia.Presenters.USBFilterConfig
{
    public sealed class USBFilterConfigPresenter : ConfigAppPresenter<IUSBFilterConfigView, USBFilterConfigModel>
    {
        public USBFilterConfigPresenter(IUSBFilterConfigView view) : base(view)
        {
            View.ViewLoaded += View_ViewLoaded;
        }

        protected override void OnViewClosing()
        {
            // "== Select ==" is the placeholder entry, so it is not stored as the last connected
            // port.
            if (View.SelectedSerialPort != "== Select ==")
            {
                View.LastConnectedSerialPort = View.SelectedSerialPort;
            }

            View.SaveSettings();
        }

        protected override void OnSerialPortRefresh(object sender, EventArgs e)
        {
            var selectedPort = View.SelectedSerialPort;
            // If the selected port is no longer among the available names, the view switches to
            // disconnected before the base class refreshes the list.
            if (Array.IndexOf(View.SerialPortNames, selectedPort) == -1)
            {
                View.ShowDisconnected();
            }

            base.OnSerialPortRefresh(sender, e);
        }

        private async void View_ViewLoaded(object sender, EventArgs e)
        {
            // The title joins the publisher, product, tool and version as "Publisher - Product
            // Tool vX".
            View.SetViewTitle(View.PublisherShort + " - " + View.ProductTitle + " " + View.ToolTitle + " v" + View.Version);
            // The download check can take a while, and the device and file event handlers are
            // attached only after it finishes, so those buttons do nothing until then.
            string usbIdFilename = await GetUsbIdFilenameAsync();
            View.SetUsbIds(new Toolkit.Usbids.UsbIds(usbIdFilename, View.UsbClassFilename));

            View.SaveToDeviceEvent += View_SaveToDeviceEvent;
            View.LoadFromDeviceEvent += View_LoadFromDeviceEvent;
            View.ImportEvent += View_ImportEvent;
            View.ExportEvent += View_ExportEvent;
            View.ConnectEvent += View_ConnectEvent;
            View.DisconnectEvent += View_DisconnectEvent;
            View.EventGetLogs += View_EventGetLogs;
            View.ChangePasswordEvent += View_ChangePasswordEvent;
            View.RFDEvent += View_RFDEvent;

            // Setup starts the session unmodified, so no save prompt is shown before the user
            // edits anything.
            ViewIsModified = false;
        }

        private void View_ExportEvent(object sender, EventArgs e)
        {
            View.SelectTabsRules();
            SaveAs();
        }

        private void View_ImportEvent(object sender, EventArgs e)
        {
            View.SelectTabsRules();
            // Import reads a rule file chosen through the shared file filter. Export in the
            // handler above goes through SaveAs from the base class.
            if (View.SelectFileForOpen(FileDialogFilter, out string file))
            {
                LoadFile(file);
            }
        }

        private void View_RFDEvent(object sender, EventArgs e)
        {
            TryResetToFactoryDefaults();
        }

        private void View_ChangePasswordEvent(object sender, EventArgs e)
        {
            TryChangePassword();
        }

        private void View_EventGetLogs(object sender, EventArgs e)
        {
            // Each SystemLogData groups events under one log type, and every event becomes one row
            // of the table.
            SystemLogData[] systemLogData = View.GetSystemLog();

            DataTable logDataSource = CreateLogDataSource();
            foreach (var item in systemLogData)
            {
                foreach (var logEvent in item.LogEvents)
                {
                    DataRow newRow = logDataSource.NewRow();
                    newRow[0] = logEvent.EventDateTime;
                    // LogType 0 is shown as "Critical". Every other value is shown as "Info".
                    newRow[1] = item.LogType == 0 ? "Critical" : "Info";
                    // Ids the enum does not define keep this fallback. For example, EventId 0x1F
                    // gives "Unspecified (0x1F)".
                    string eventName = $"Unspecified (0x{logEvent.EventId:X2})";
                    if (Enum.IsDefined(typeof(EnumLogEvents), (EnumLogEvents)logEvent.EventId))
                    {
                        // A defined id that has no description attribute gets an empty event name.
                        eventName = ((EnumLogEvents)logEvent.EventId).GetDescription() ?? "";
                    }

                    newRow[2] = eventName;
                    logDataSource.Rows.Add(newRow);
                }
            }

            // ToTable copies the rows in the view's sort order, so the table handed to the view
            // lists the newest events first.
            logDataSource.DefaultView.Sort = "Timestamp DESC";
            logDataSource = logDataSource.DefaultView.ToTable();
            View.DataSourceLogs = logDataSource;
            View.SelectTabLogs();
        }

        private DataTable CreateLogDataSource()
        {
            var logDataSource = new DataTable();
            // The column names must stay as they are because the "Timestamp DESC" sort refers to
            // them by name.
            logDataSource.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("Timestamp", typeof(DateTime)),
                new DataColumn("LogType", typeof(string)),
                new DataColumn("Event", typeof(string))
            });
            return logDataSource;
        }

        private void View_SaveToDeviceEvent(object sender, EventArgs e)
        {
            SaveToDevice();
        }

        private void View_LoadFromDeviceEvent(object sender, EventArgs e)
        {
            // The rules tab is brought forward first so the loaded rules, or a dialog, appear over
            // them.
            View.SelectTabsRules();

            try
            {
                ReadFromDevice();
            }
            catch (OperationCanceledException)
            {
                //Suppress Loading operation canceled
            }
            catch (Exception exception)
            {
                View.ShowErrorDialog(exception.Message, $"Failed Loading from device on {View.SelectedSerialPort}.");
                // Any failure other than the user cancelling is treated as a lost connection.
                View.ShowDisconnected();
            }
        }

        private void WriteToDevice()
        {
            var dppConfigAdv = new DPPConfigAdv();

            // The header counter is always written as 1.
            dppConfigAdv.StFlashHeader.WIncrementalNumber = 1;

            // Only the first DenyCount black-list rules fit the image. Extra rules are left out
            // without any warning, and unused slots keep the values DPPConfigAdv starts with.
            for (int i = 0; i < DPPConfigAdv.DenyCount; i++)
            {
                if (i >= View.RulesBlackList.Count)
                {
                    break;
                }
                BuildUsbDeviceFilterParam(dppConfigAdv.ArDPPFilterDeny[i], View.RulesBlackList[i]);
            }

            // Allow slots are filled from the white list the same way, capped at AllowCount.
            for (int i = 0; i < DPPConfigAdv.AllowCount; i++)
            {
                if (i >= View.RulesWhiteList.Count)
                {
                    break;
                }
                BuildUsbDeviceFilterParam(dppConfigAdv.ArDPPFilterAllow[i], View.RulesWhiteList[i]);
            }

            // The checksum covers the whole byte image, header included, as it stands before WCRC
            // is set.
            dppConfigAdv.StFlashHeader.WCRC = CalcCRC(dppConfigAdv);

            if (!View.WriteToDevice(dppConfigAdv, out string error))
            {
                // The device's error text is raised as an exception, which SaveToDevice turns into
                // an error dialog.
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Copies one rule into the fields of param and returns param. The value -1 means "any" and
        /// becomes an all-ones value in the device format.
        /// </summary>
        private UsbDeviceFilterParam BuildUsbDeviceFilterParam(UsbDeviceFilterParam param, USBFilterConfigItem item)
        {
            // A serial number that contains "*" is a wildcard, so it is not written and the byte
            // array keeps its initial contents. A longer serial is cut to the size of the array.
            if (!string.IsNullOrEmpty(item.SerialNumber) && !item.SerialNumber.Contains("*"))
            {
                byte[] serialNumberArray = System.Text.Encoding.ASCII.GetBytes(item.SerialNumber);
                for (int i = 0; i < serialNumberArray.Length; i++)
                {
                    if (i >= param.ArSerialNumber.Length)
                    {
                        break;
                    }
                    param.ArSerialNumber[i] = serialNumberArray[i];
                }
            }

            // The rule name is encoded as ASCII and cut to the length of RuleName.
            if (!string.IsNullOrEmpty(item.RuleName))
            {
                var ruleNameArray = System.Text.Encoding.ASCII.GetBytes(item.RuleName);
                for (int i = 0; i < ruleNameArray.Length; i++)
                {
                    if (i >= param.RuleName.Length)
                    {
                        break;
                    }
                    param.RuleName[i] = ruleNameArray[i];
                }
            }

            // For example, DeviceClass -1 becomes 0xFF and 8 stays 8. A value outside 0–255 makes
            // Convert.ToByte throw, and SaveToDevice reports that as a write error.
            param.BDeviceClass = item.DeviceClass == -1 ? (byte)255 : Convert.ToByte(item.DeviceClass);
            param.BDeviceSubClass = item.DeviceSubClass == -1 ? (byte)255 : Convert.ToByte(item.DeviceSubClass);
            param.BDeviceProtocol = item.DeviceProtocol == -1 ? (byte)255 : Convert.ToByte(item.DeviceProtocol);
            // The 16-bit fields use 0xFFFF for "any". For example, a Vid of 0x046D is written
            // unchanged.
            param.IdVendor = item.Vid == -1 ? (ushort)65535 : Convert.ToUInt16(item.Vid);
            param.IdProduct = item.Pid == -1 ? (ushort)65535 : Convert.ToUInt16(item.Pid);
            param.BcdDevice = item.DeviceBCD == -1 ? (ushort)65535 : Convert.ToUInt16(item.DeviceBCD);
            // Written rules always have speed 0. ReadFromDevice uses speed 0xFF to spot empty
            // slots, so every rule written here reads back as present.
            param.ChDeviceSpeed = 0;
            param.WChannelMask = 0;

            return param;
        }

        /// <summary>
        /// Adds the image as 16-bit words in BitConverter's byte order and returns the one's
        /// complement of the sum. A trailing odd byte is not counted.
        /// </summary>
        private ushort CalcCRC(DPPConfigAdv dpp)
        {
            ushort checkSum = 0;
            byte[] arrByte = dpp.ToByteArray();
            for (int i = 0; i < arrByte.Length / 2; i++)
            {
                // In the default unchecked context the sum wraps modulo 65536. For example, the
                // words 0x0001 and 0x0002 add up to 0x0003, which gives 0xFFFC.
                checkSum += BitConverter.ToUInt16(arrByte, 2 * i);
            }
            return (ushort)~checkSum;
        }

        private void View_DisconnectEvent(object sender, EventArgs e)
        {
            // The disconnect happens only if the user does not cancel and any requested save
            // succeeds.
            if (!DevicePendingChanges())
            {
                return;
            }
            View.ShowDisconnected();
        }

        private void View_ConnectEvent(object sender, EventArgs e)
        {
            try
            {
                ConnectToDevice();
                (string fw, int swCompatibility) = View.GetFw(View.SelectedSerialPort);
                View.Fw = fw;
                View.ShowConnected();
                SetViewStatus("Connected", 2000);
            }
            catch (OperationCanceledException)
            {
                //Suppress Connecting operation canceled
            }
            catch (Exception exception)
            {
                // With no port selected, the exception text is replaced by a plainer message.
                string message = string.IsNullOrWhiteSpace(View.SelectedSerialPort) ? "Serial port unavailable." : exception.Message;
                View.ShowErrorDialog(message, "Connection to device failed");
            }
        }

        /// <summary>
        /// Runs the password handshake. It returns after validation, retries the whole handshake
        /// after a new password is set, and throws on anything else.
        /// </summary>
        private void ConnectToDevice()
        {
            const byte VALIDATED = 0x00;
            const byte WRONG_PASSWORD = 0x1B;
            const byte PASSWORD_SET = 0x1C;

            switch (TrySendPassword())
            {
                case VALIDATED: return;
                // 0x1C means the device wants a new password. After a successful change, the
                // recursive call asks for the password again.
                case PASSWORD_SET:

                    if (TryNewPassword() == 0)
                        ConnectToDevice();
                    else
                        throw new Exception("Failed to change password.");
                    break;
                case WRONG_PASSWORD:
                // Any status other than 0x00 or 0x1C is reported as a wrong password.
                default: throw new Exception("Wrong password.");
            }
        }

        private void ReadFromDevice()
        {
            // A failed read is retried only when the device sends an Ack error code that asks for
            // authentication.
            if (!View.ReadDeviceData(out DPPConfigAdv dppConfigAdv, out string error))
            {
                const byte COMMAND_WITH_NO_PARAMS = 0x1B;
                const byte WRONG_PASSWORD = 0x1B;
                const byte PASSWORD_SET = 0x1C;

                if (!string.IsNullOrEmpty(error) && error.StartsWith(@"Ack Error:"))
                {
                    // After a password is accepted the read starts over by recursion. Other Ack
                    // Error codes are reported as they are.
                    if (int.Parse(error.Split(':')[1]) == COMMAND_WITH_NO_PARAMS)
                    {
                        switch (TrySendPassword())
                        {
                            // After a successful password check the read starts over with a new
                            // request.
                            case 0: ReadFromDevice(); break;
                            case PASSWORD_SET:
                                if (TryNewPassword() == 0)
                                    ReadFromDevice();
                                else
                                    throw new Exception("Failed to change password.");
                                break;
                            case WRONG_PASSWORD:
                            default: throw new Exception("Wrong password.");
                        }
                    }
                    else
                        throw new Exception(error);
                }
                else
                    throw new Exception(error);
            }
            else
            {
                var model = new USBFilterConfigModel();

                foreach (UsbDeviceFilterParam param in dppConfigAdv.ArDPPFilterAllow)
                {
                    // Slots whose speed byte is 0xFF are empty and are skipped, so the lists keep
                    // the slot order without gaps.
                    if (param.ChDeviceSpeed != 0xFF)
                        model.WhiteListBackend.Add(CreateUSBFilterConfigItem(param));
                }

                foreach (UsbDeviceFilterParam param in dppConfigAdv.ArDPPFilterDeny)
                {
                    if (param.ChDeviceSpeed != 0xFF)
                        model.BlackListBackend.Add(CreateUSBFilterConfigItem(param));
                }

                // Device data replaces the rules in the view and counts as saved, so the modified
                // flag and the tab marker are cleared.
                CopyModelToView(model, View);
                ViewIsModified = false;
                SetViewFileState("");
                View.ShowInfoDialog("Rules loaded successfully.", "Loading from device");
                SetViewStatus("Rules loaded from device", 3000);
            }
        }

        /// <summary>
        /// Cancelling the password dialog throws OperationCanceledException, which the connect and
        /// load handlers catch without a message. Otherwise the device status byte is returned.
        /// </summary>
        private byte TrySendPassword()
        {
            if (!View.ShowEnterPasswordDialog())
            {
                throw new OperationCanceledException();
            }
            return View.TrySendPassword();
        }

        /// <summary>
        /// Same contract as TrySendPassword, but for setting a new password.
        /// </summary>
        private byte TryNewPassword()
        {
            if (!View.ShowNewPasswordDialog())
            {
                throw new OperationCanceledException();
            }
            return View.TryNewPassword();
        }

        /// <summary>
        /// Unlike the two methods above, cancelling here just returns and nothing is thrown.
        /// </summary>
        private void TryChangePassword()
        {
            if (!View.ShowChangePasswordDialog())
            {
                return;
            }
            View.TryChangePassword();
        }

        private void TryResetToFactoryDefaults()
        {
            // A cancel in the pending-changes prompt, or a failed save, stops the reset.
            if (!DevicePendingChanges())
            {
                return;
            }

            if (!View.ShowYesNoDialog("This will erase all data from the device." + Environment.NewLine
                + "Proceed?", "Reset to factory defaults"))
            {
                return;
            }

            try
            {
                View.TryResetFactorySettings();
                // After a reset the device counts as disconnected, and the view is updated to
                // match.
                View.ShowInfoDialog("Device was successfully reset and disconnected.", null);
                View.ShowDisconnected();
            }
            catch (Exception exception)
            {
                View.ShowErrorDialog($"Error: {exception.Message}", "Reset to factory defaults failed.");
            }
        }

        /// <summary>
        /// Reverses BuildUsbDeviceFilterParam: all-ones values become -1 again and the byte arrays
        /// become strings.
        /// </summary>
        private USBFilterConfigItem CreateUSBFilterConfigItem(UsbDeviceFilterParam usbDeviceFilterParam)
        {
            System.Text.StringBuilder serialNumber = new System.Text.StringBuilder();
            foreach (byte @byte in usbDeviceFilterParam.ArSerialNumber)
            {
                // Both 0x00 and 0xFF end a string, because unused bytes may hold either value. For
                // example, 'A','B',0xFF,… gives "AB".
                if (@byte == 0xFF || @byte == 0x0)
                {
                    break;
                }
                // Each byte becomes one char directly, which matches the ASCII encoding used when
                // writing.
                serialNumber.Append((char)@byte);
            }
            System.Text.StringBuilder ruleName = new System.Text.StringBuilder();
            foreach (byte @byte in usbDeviceFilterParam.RuleName)
            {
                if (@byte == 0xFF || @byte == 0x0)
                {
                    break;
                }
                ruleName.Append((char)@byte);
            }


            var item = new USBFilterConfigItem
            {
                DeviceClass = usbDeviceFilterParam.BDeviceClass != 0xff ? usbDeviceFilterParam.BDeviceClass : -1,
                DeviceSubClass = usbDeviceFilterParam.BDeviceSubClass != 0xff ? usbDeviceFilterParam.BDeviceSubClass : -1,
                DeviceProtocol = usbDeviceFilterParam.BDeviceProtocol != 0xff ? usbDeviceFilterParam.BDeviceProtocol : -1,
                Pid = usbDeviceFilterParam.IdProduct != 0xffff ? usbDeviceFilterParam.IdProduct : -1,
                Vid = usbDeviceFilterParam.IdVendor != 0xffff ? usbDeviceFilterParam.IdVendor : -1,
                DeviceBCD = usbDeviceFilterParam.BcdDevice != 0xffff ? usbDeviceFilterParam.BcdDevice : -1,
                SerialNumber = serialNumber.ToString(),
                RuleName = ruleName.ToString()
            };
            return item;
        }

        /// <summary>
        /// Returns true when the caller may go on. If nothing is modified, it returns true without
        /// asking.
        /// </summary>
        private bool DevicePendingChanges()
        {

            if (!ViewIsModified)
            {
                return true;
            }

            DialogResult result = View.ShowYesNoCancelDialog("Rules have been modified." + Environment.NewLine
                + "Do you want save changes to device before proceeding?", null);

            switch (result)
            {
                case DialogResult.Cancel:
                    return false;
                case DialogResult.Yes:
                    // Choosing Yes goes on only if the save is confirmed and succeeds. Choosing No
                    // goes on and drops the changes.
                    return SaveToDevice();
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Returns true only after a confirmed write that succeeds. Declining or failing returns
        /// false, so the caller stops.
        /// </summary>
        private bool SaveToDevice()
        {
            View.SelectTabsRules();
            if (!View.ShowYesNoDialog("Device will be overwritten." + Environment.NewLine
                + "Are you sure you want to preceed?", "Saving to device"))
            {
                return false;
            }

            try
            {
                // The modified flag is cleared only after the write succeeds, so a failed write
                // leaves the rules marked as unsaved.
                WriteToDevice();
                ViewIsModified = false;
                SetViewFileState("");
                View.ShowInfoDialog("Rules saved successfully.", "Saving to device");
                SetViewStatus("Rules saved to device", 3000);
                return true;
            }
            catch (Exception exception)
            {
                View.ShowErrorDialog(exception.Message, "Error writing to device.");
                return false;
            }
        }

        private async Task<string> GetUsbIdFilenameAsync()
        {
            // The remote file's size is used to check whether the cached copy is current.
            string usbIdsUrl = "http://www.linux-usb.org/usb.ids";
            long usbIdsLength = await GetContentLengthAsync(usbIdsUrl);

            // A size of -1 means the request failed or had no length header, and the bundled file
            // is used.
            if (usbIdsLength > -1)
            {
                string cacheFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "USBFilterConfig");
                string cachedUsbIdFilename = Path.Combine(cacheFolder, View.UsbIdFilename);

                if (!Directory.Exists(cacheFolder))
                {
                    try
                    {
                        Directory.CreateDirectory(cacheFolder);
                    }
                    catch
                    {
                        // If the cache folder cannot be created, the bundled file is used instead.
                        return View.UsbIdFilename;
                    }
                }

                if (File.Exists(cachedUsbIdFilename))
                {
                    var info = new FileInfo(cachedUsbIdFilename);
                    // A cached file with the same byte length as the remote file is reused without
                    // downloading. Only the size is compared, not the contents.
                    if (info.Length == usbIdsLength)
                    {
                        return cachedUsbIdFilename;
                    }
                }

                using (var wc = new WebClient())
                {
                    try
                    {
                        // The download writes straight to the cache path, and any failure falls
                        // back to the bundled file.
                        await wc.DownloadFileTaskAsync(usbIdsUrl, cachedUsbIdFilename);
                        return cachedUsbIdFilename;
                    }
                    catch
                    {
                        //Suppress and use default .usbid
                    }
                }
            }
            return View.UsbIdFilename;
        }

        /// <summary>
        /// Sends a HEAD request and returns the Content-Length, or -1 if the request fails or the
        /// header is missing or not a number.
        /// </summary>
        private async Task<long> GetContentLengthAsync(string url)
        {

            try
            {
                WebRequest webRequest = WebRequest.Create(url);
                webRequest.Method = "HEAD";
                using (WebResponse webResponse = await webRequest.GetResponseAsync())
                {
                    if (long.TryParse(webResponse.Headers.Get("Content-Length"), out long contentLength))
                    {
                        return contentLength;
                    }
                }
            }
            catch
            {
                //Suppress and return -1
            }
            return -1;
        }

        protected override void CopyModelToView(USBFilterConfigModel model, IUSBFilterConfigView view)
        {
            base.CopyModelToView(model, view);

            // The view receives the model's list objects themselves, not copies.
            view.RulesBlackList = model.BlackListBackend;
            view.RulesWhiteList = model.WhiteListBackend;
        }

        protected override USBFilterConfigModel CopyViewToModel(IUSBFilterConfigView view)
        {
            USBFilterConfigModel model = base.CopyViewToModel(view);

            // Clearing the lists before refilling them keeps rules from a base-built model from
            // being added twice.
            model.BlackListBackend.Clear();
            model.WhiteListBackend.Clear();
            model.BlackListBackend.AddRange(View.RulesBlackList);
            model.WhiteListBackend.AddRange(View.RulesWhiteList);

            return model;
        }

        protected override void SetViewFileState(string fileName)
        {
            // The tab reads "Rules*" while modified and "Rules" otherwise. Callers clear
            // ViewIsModified first so the marker disappears after a save or a load.
            string mod = ViewIsModified ? "*" : "";
            View.SetTabRulesText($"Rules{mod}");
        }
        /// <summary>
        /// A timer that carries a State object. With AutoReset false, Elapsed fires once for each
        /// Start.
        /// </summary>
        private class StateTimer : Timer
        {
            public object State { get; set; }

            public StateTimer()
            {
                AutoReset = false;
            }
        }
    }
}
