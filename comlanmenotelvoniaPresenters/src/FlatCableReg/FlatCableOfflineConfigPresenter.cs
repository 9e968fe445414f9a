/*
 * Lets a user edit a flat cable configuration offline and move it to and from a device on a serial
 * port. The view holds two models: ModelEditor, which the editor shows, and ModelDevice, which
 * mirrors the device and is null after a disconnect, after an erase, or when connecting found no
 * usable data. Connecting opens the port, checks for data, verifies its checksum and parses it.
 * Copies between editor and device go through ToByteArray and FromByteArray so each side gets its
 * own instance. Writing stamps a new epoch and reads the data back to verify it.
 */
using com.lanmeno.telvonia.ConfigModels.FlatCable;
using com.lanmeno.telvonia.Views.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.FlatCable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace com.lanmeno.telvonia.Presenters.FlatCableReg
{
    public sealed class FlatCableOfflineConfigPresenter : ConfigAppPresenter<IFlatCableOfflineConfigView, FlatCableConfigModel>
    {
        #region constructors

        public FlatCableOfflineConfigPresenter(IFlatCableOfflineConfigView view) : base(view)
        {
            View.ViewLoaded += View_ViewLoaded;

            View.ConnectEvent += View_ConnectEvent;
            View.DisconnectEvent += View_DisconnectEvent;
            View.EventCopyEditorToDevice += View_EventCopyEditorToDevice;
            View.EventCopyDeviceToEditor += View_EventCopyDeviceToEditor;
            View.EventEraseDeviceData += View_EventEraseDeviceData;
            View.EventViewClosed += View_EventViewClosed;
            View.SerialPortRefreshEvent += View_SerialPortRefreshEvent;
        }

        /// <summary>
        /// The editor works directly on the view's model instance, so moving the model here is a
        /// reference hand-off rather than a field-by-field copy.
        /// </summary>
        protected override FlatCableConfigModel CopyViewToModel(IFlatCableOfflineConfigView view)
        {
            return view.ModelEditor;
        }

        protected override void CopyModelToView(FlatCableConfigModel model, IFlatCableOfflineConfigView view)
        {
            view.ModelEditor = model;
        }

        #endregion constructors

        #region view event handlers
        private void View_SerialPortRefreshEvent(object sender, EventArgs e)
        {
            // Array.Find returns null when no listed port name matches the selected one, so the
            // device is disconnected only when its port is gone from the refreshed list.
            if (Array.Find(View.SerialPortNames, n => n == View.SelectedSerialPort) == null)
                Disconnect();
        }

        private void View_EventViewClosed(object sender, EventArgs e)
        {
            // Closing the view releases the device without changing ModelDevice or the status
            // text.
            View.CloseDevice();
        }

        private void View_EventEraseDeviceData(object sender, EventArgs e)
        {
            // Erasing asks for confirmation first. On failure the device is disconnected, so the
            // view is never left holding an open port in an unknown state.
            if (!View.ShowYesNoDialog("Device data will be erased." + Environment.NewLine + "Sure you want to proceed?", "Device erase"))
                return;
            string error;
            if (!View.TryClearDeviceData(out error))
            {
                View.ShowErrorDialog(error, View.SelectedSerialPort + " erase error");
                Disconnect();
                return;
            }
            // After a successful erase the device holds no model, so ModelDevice is cleared and a
            // later editor-to-device copy skips the overwrite prompt.
            View.ModelDevice = null;
            SetViewStatus("Device erased", 2000);
        }

        private void View_EventCopyDeviceToEditor(object sender, EventArgs e)
        {
            // Pending editor changes are handled first; if SavePendingChanges returns false the
            // device data is not copied.
            if (!SavePendingChanges())
                return;
            var m = new FlatCableConfigModel();
            // Round-tripping through bytes gives the editor its own instance, so later edits
            // cannot alter ModelDevice.
            m.FromByteArray(View.ModelDevice.ToByteArray());
            CopyModelToView(m, View);
            // The editor now reflects device data, so it is marked unmodified and detached from
            // any file.
            ViewIsModified = false;
            View.FileName = "";
            SetViewFileState(string.Empty);
            SetViewStatus("Device data copied to editor", 3000);
        }

        private void View_EventCopyEditorToDevice(object sender, EventArgs e)
        {
            // Invalid editor data is never written; ValidateView has already shown the errors.
            if (!ValidateView())
                return;
            // Confirmation is asked only when the device already holds data; with ModelDevice null
            // the write goes ahead directly.
            if (View.ModelDevice != null && !View.ShowYesNoDialog("Device data will be erased." + Environment.NewLine +
                                                                  "Sure you want to copy editor data to device " +
                                                                  View.SelectedSerialPort + "?", null))
                return;
            var m = new FlatCableConfigModel();
            m.FromByteArray(View.ModelEditor.ToByteArray()); // make a copy to not ruin editor data
            string error;
            if (!TryWriteAndReadModel(m, out error))
            {
                View.ShowErrorDialog(error, "Write error");
                return;
            }
            // The verified copy, carrying the new epoch, becomes the device mirror, while the
            // editor's instance keeps its old epoch.
            View.ModelDevice = m;
            SetViewStatus("Editor data copied to device", 3000);
        }

        /// <summary>
        /// Writes the model and proves the write by reading it back: the read must succeed, its
        /// checksum byte must equal CalcDeviceChecksum of the data, and the parsed model must match
        /// the written one. Any failing step returns false with a message in error; the passed
        /// model's Epoch is changed in place even when a later step fails.
        /// </summary>
        private bool TryWriteAndReadModel(FlatCableConfigModel modelDevice, out string error)
        {
            error = null;
            // Overwrite the epoch - now set to current time
            modelDevice.Epoch = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
            if (!View.TryWriteModelToDevice(modelDevice, out error))
                return false; // if failed writing to device

            byte[] deviceData;
            byte deviceDataChecksum;
            if (!View.TryReadModelFromDevice(out deviceData, out deviceDataChecksum, out error))
                return false;

            if (deviceDataChecksum != View.CalcDeviceChecksum(deviceData))
            {
                error = "Checksum error found while verifying";
                return false;
            }

            var confDev = new FlatCableConfigModel();
            confDev.FromByteArray(deviceData);
            // The epoch is compared on its own as well as through Equals, so data read back with a
            // different epoch fails verification.
            if (!confDev.Equals(modelDevice) || confDev.Epoch != modelDevice.Epoch)
            {
                error = "Verification error - make sure device is not in read-only mode";
                return false;
            }


            return true;
        }

        private void View_DisconnectEvent(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void Disconnect()
        {
            // Closes the port and clears the device mirror; the editor model is left as it is.
            View.CloseDevice();
            View.ModelDevice = null;
            View.ShowDisconnected();
            SetViewStatus("Disconnected", 2000);
        }
        #endregion

        /// <summary>
        /// Opens the selected port and loads the device data into ModelDevice. Every failure or
        /// declined prompt closes the device again and returns without showing the connected state.
        /// When the device has no data, a bad checksum or data that fails to parse, the user may
        /// clear it, and after a clear the view connects with ModelDevice null.
        /// </summary>
        private void View_ConnectEvent(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(View.SelectedSerialPort))
            {
                View.ShowWarningDialog("Please select a serial port.");
                return;
            }

            // open and read model
            string error;
            if (!View.TryOpen(out error))
            {
                View.ShowErrorDialog(error, View.SelectedSerialPort + " connection error");
                View.CloseDevice();
                return;
            }


            bool dataAvailable;

            if (!View.TryCheckDeviceDataAvailability(out dataAvailable, out error))
            {
                View.ShowErrorDialog(error, View.SelectedSerialPort + " read error");
                View.CloseDevice();
                return;
            }


            FlatCableConfigModel modelFromDevice = null; // null means device will be cleared

            if (!dataAvailable)
            {
                // Declining to clear leaves the device data untouched and the port closed.
                if (!View.ShowYesNoDialog("No valid data found on device." + Environment.NewLine + "Clear device data?"))
                {
                    View.CloseDevice(); // do nothing
                    return;
                }

                if (!View.TryClearDeviceData(out error))
                {
                    View.ShowErrorDialog(error, View.SelectedSerialPort + " clear error");
                    View.CloseDevice();
                    return; // do nothing
                }
            }
            else
            {
                byte[] deviceData;
                byte deviceDataChecksum;

                if (!View.TryReadModelFromDevice(out deviceData, out deviceDataChecksum, out error))
                {
                    View.ShowErrorDialog(error, View.SelectedSerialPort + " read error");
                    View.CloseDevice();
                    return; // do nothing;
                }


                // Data with a checksum mismatch is never parsed; the only way to connect is to
                // reset the device.
                if (deviceDataChecksum != View.CalcDeviceChecksum(deviceData))
                {
                    if (!View.ShowYesNoDialog("Checksum error found." + Environment.NewLine + "Reset device data?"))
                    {
                        View.CloseDevice();
                        return;
                    }

                    if (!View.TryClearDeviceData(out error))
                    {
                        View.ShowErrorDialog(error, View.SelectedSerialPort + " clear error");
                        View.CloseDevice();
                        return; // do nothing
                    }
                }
                else
                {
                    try
                    {
                        // FromByteArray is the step that can throw on corrupted bytes; the catch
                        // below offers a reset instead of failing the connect.
                        modelFromDevice = new FlatCableConfigModel();
                        modelFromDevice.FromByteArray(deviceData);
                    }
                    catch (Exception)
                    {
                        if (!View.ShowYesNoDialog("Read error: The data seems to be corrupted." + Environment.NewLine + "Reset device data?"))
                        {
                            View.CloseDevice();
                            return;
                        }

                        // The half-filled instance from the failed parse is dropped once the
                        // device is cleared.
                        if (!View.TryClearDeviceData(out error))
                        {
                            View.ShowErrorDialog(error, View.SelectedSerialPort + " clear error");
                            View.CloseDevice();
                            return; // do nothing
                        }
                        modelFromDevice = null;
                    }
                }
            }

            // Reaching here means the port is open and modelFromDevice holds either the parsed
            // data or null after a clear.
            View.ShowConnected();
            View.ModelDevice = modelFromDevice;
            SetViewStatus("Connected", 2000);
        }

        private void View_ViewLoaded(object sender, EventArgs e)
        {
            // The view starts disconnected with no device model.
            View.ModelDevice = null;
            View.ShowDisconnected();
        }

        protected override bool ValidateView()
        {
            string[] errors;
            if (Validate(View.ModelEditor, out errors))
                return true;

            ShowValidationErrors(errors);
            return false;
        }

        /// <summary>
        /// Collects every failed rule rather than stopping at the first. Byte fields holding 0xff
        /// count as empty, and string fields count as empty when null or empty; for example a model
        /// with ModuleType 0xff and an empty SerialNumber yields two messages. A null model throws
        /// ArgumentNullException.
        /// </summary>
        private bool Validate(FlatCableConfigModel model, out string[] errors)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            errors = null;
            var errorsList = new List<string>();

            if (string.IsNullOrEmpty(model.PartNumber))
                errorsList.Add("Part Number cannot be empty");

            if (model.ModuleType == 0xff)
                errorsList.Add("Module Type cannot be empty");

            if (model.SubType == 0xff)
                errorsList.Add("Sub Type cannot be empty");

            if (model.PrimaryType == 0xff)
                errorsList.Add("Upper Type cannot be empty");

            if (model.PrimaryLength == 0xff)
                errorsList.Add("Upper Length cannot be empty");

            if (model.SecondaryType == 0xff)
                errorsList.Add("Lower type cannot be empty");

            if (model.SecondaryLength == 0xff)
                errorsList.Add("Lower Length cannot be empty");

            if (model.UsbType == 0xff)
                errorsList.Add("USB Type cannot be empty");

            if (string.IsNullOrEmpty(model.SerialNumber))
                errorsList.Add("Serial Number cannot be empty");

            if (model.Vendor == 0xff)
                errorsList.Add("Vendor cannot be empty");

            if (model.ResetSupported == 0xff)
                errorsList.Add("Reset Supported cannot be empty");

            if (model.WakeupSupported == 0xff)
                errorsList.Add("Wakeup Supported cannot be empty");

            // errors is a non-null array on return, empty when the model is valid.
            errors = errorsList.ToArray();
            return errors.Length == 0;
        }

        private void ShowValidationErrors(string[] errors)
        {
            if (errors == null && errors.Length == 0)
                return; // should not happen

            string newLine = Environment.NewLine;

            // Each message goes on its own line below the heading and a blank line.
            var msg = new StringBuilder();
            msg.Append("Please fix the following issues:").Append(newLine).Append(newLine);
            foreach (var error in errors)
                msg.Append(error).Append(newLine);

            View.ShowErrorDialog(msg.ToString(), "Errors found");
        }
    }
}
