/*
 * Acts as the presenter between a configuration view and a configuration model that is kept as XML
 * files and can be written to a device over a serial port. The constructor wires view events to
 * handlers, and those handlers drive the new, open, save and close flows. The flows share one
 * dirty flag, ViewIsModified, which the title and the unsaved-changes prompt both read. Data goes
 * from model to view through CopyModelToView and from view to model through CopyViewToModel;
 * subclasses override these, ValidateView and GetDefaultModel.
 */
using com.lanmeno.telvonia.ConfigModels;
using com.lanmeno.telvonia.Views.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using System.Timers;


namespace com.lanmeno.telvonia.Presenters
{
    public partial class ConfigAppPresenter<TConfigView, TConfigModel>
        where TConfigView : class, IConfigAppView
        where TConfigModel : ConfigModel, new()
    {
        /// <summary>
        /// Alternating description|pattern pairs, passed to both the open and the save file
        /// dialogs.
        /// </summary>
        protected const string FileDialogFilter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";

        private readonly TConfigView _view;
        /// <summary>
        /// Dirty flag: set by the first view edit, and cleared only after a new file, a successful
        /// load or a successful save.
        /// </summary>
        protected bool ViewIsModified { get; set; }

        protected TConfigView View { get { return _view; } }

        public ConfigAppPresenter(TConfigView view)
        {
            // A null view throws here, before any handler is attached.
            _view = view ?? throw new ArgumentNullException("view");

            View.ViewLoaded += OnViewLoadedEvent;
            View.ViewClosing += (s, e) => OnViewClosing();
            View.ViewModified += OnViewModified;
            View.NewFileEvent += (s, e) => NewFile();
            // The bool from Save and SaveAs is discarded here, because the view event has nowhere
            // to report it.
            View.SaveFileEvent += (s, e) => Save();
            View.SaveAsFileEvent += (s, e) => SaveAs();
            View.OpenFileEvent += (s, e) => Open();
            View.SerialPortRefreshEvent += OnSerialPortRefresh;
        }

        protected virtual void OnViewClosing()
        {
            // A false result means the user cancelled or the save failed; settings are not saved
            // and the view receives false.
            if (!SavePendingChanges())
            {
                View.ConfirmViewClosing(false);
                return;
            }

            // update last connected serial port before saving settings
            if (View.SelectedSerialPort != "== Select ==")
            {
                View.LastConnectedSerialPort = View.SelectedSerialPort;
            }

            View.SaveSettings();
        }
        protected virtual void OnViewModified(object sender, EventArgs e)
        {
            // Only the first edit after a clean state rebuilds the title, which then gains the "*"
            // marker.
            if (!ViewIsModified)
            {
                ViewIsModified = true;
                SetViewFileState(View.FileName);
            }
        }
        protected virtual void OnSerialPortRefresh(object sender, EventArgs e)
        {
            try
            {
                // disable serial port refresh event to avoid infinite loop
                View.SerialPortRefreshEvent -= OnSerialPortRefresh;

                // get port names from view, but sort them by last connected port
                var portList = GetSerialPortItems(View.SerialPortNames);
                // Index 0 is always the select prompt, so it is the fallback when the last
                // connected port is no longer listed.
                var newSelectedPort = portList[0];

                if (portList.Contains(View.LastConnectedSerialPort))
                {
                    newSelectedPort = View.LastConnectedSerialPort;
                }

                View.SerialPortItems = portList.ToArray();
                View.SelectedSerialPort = newSelectedPort;
            }
            finally
            {
                // Runs in finally so the handler is attached again even if building the list
                // throws.
                View.SerialPortRefreshEvent += OnSerialPortRefresh;
            }
        }
        private void OnViewLoadedEvent(object sender, EventArgs e)
        {
            // Ports are listed before NewFile; on first load ViewIsModified is still false, so no
            // save prompt appears.
            OnSerialPortRefresh(this, EventArgs.Empty);
            NewFile();
            View.ShowDisconnected();
            SetViewStatus("Ready");
        }

        /// <summary>
        /// Builds the list as the prompt, then "DummyCOM" when the view has no device, then the
        /// names. For example, {"COM3","COM1"} with no dummy gives ["== Select ==","COM1","COM3"].
        /// </summary>
        private List<string> GetSerialPortItems(string[] portNames, string selectPrompt = "== Select ==")
        {
            var portList = new List<string>() { selectPrompt };
            
            if (View.NoDevice)
            {
                portList.Add("DummyCOM");
            }

            // Array.Sort sorts the caller's array in place.
            Array.Sort(portNames);
            portList.AddRange(portNames);
            return portList;
        }
        protected virtual void NewFile()
        {
            if (!SavePendingChanges())
            {
                return;
            }

            CopyModelToView(GetDefaultModel(), View);
            // The flag is cleared before SetViewFileState, so the new title shows "untitled.xml"
            // without "*".
            ViewIsModified = false;
            View.FileName = "";
            SetViewFileState(string.Empty);
        }
        private void Open()
        {
            string fileName;
            // Short-circuits, so the file dialog opens only once pending changes are saved or
            // discarded.
            if (!SavePendingChanges() || !View.SelectFileForOpen(FileDialogFilter, out fileName))
            {
                return;
            }

            LoadFile(fileName);
        }
        private bool Save()
        {
            if (!ValidateView())
            {
                return false;
            }

            // With no file name yet, Save falls through to SaveAs, which validates the view a
            // second time.
            if (string.IsNullOrEmpty(View.FileName))
            {
                return SaveAs();
            }

            return SaveFile(View.FileName);
        }
        protected bool SaveAs()
        {
            string fileName;
            if (!ValidateView() || !View.SelectFileForSave(FileDialogFilter, out fileName))
            {
                return false;
            }

            return SaveFile(fileName);
        }
        /// <summary>
        /// Returns true when the caller may go on and discard the view's contents. "No" discards
        /// the changes, "Cancel" stops the caller, and "Yes" lets the caller go on only if Save
        /// succeeds.
        /// </summary>
        protected virtual bool SavePendingChanges()
        {
            if (!ViewIsModified)
            {
                return true;
            }

            var result = View.ShowYesNoCancelDialog("File has been modified." + Environment.NewLine + "Do you want to save your changes?", null);

            if (result == DialogResult.Cancel)
            {
                return false;
            }

            if (result == DialogResult.Yes)
            {
                return Save();
            }

            return true;
        }
        protected void LoadFile(string fileName)
        {
            try
            {
                using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                using (var reader = XmlReader.Create(fileStream))
                {
                    var model = XMLDeserialize(reader);

                    // The flag is reset after copying, in case the copy raised ViewModified and
                    // set it again.
                    CopyModelToView(model, View);
                    ViewIsModified = false;
                    View.FileName = fileName;
                    SetViewFileState(fileName);
                    SetViewStatus("File loaded", 2000);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading or copying shows here, and the view's file name and
                // flag stay as they were.
                View.ShowErrorDialog(ex.Message, "Error loading file");
            }
        }
        private bool SaveFile(string fileName)
        {
            try
            {
                var settings = new XmlWriterSettings()
                {
                    Indent = true
                };

                // The XML is built in memory and the file is written only once it is complete, so
                // a failure in CopyViewToModel or serialization leaves an existing file as it was.
                using (var memoryStream = new MemoryStream())
                using (var writer = XmlWriter.Create(memoryStream, settings))
                {
                    // Validation already ran in Save or SaveAs.
                    var model = CopyViewToModel(View);

                    XMLSerialize(writer, model);
                    writer.Flush();
                    File.WriteAllBytes(fileName, memoryStream.ToArray());
                    // Cleared before the title is rebuilt, so the "*" drops from the title. On
                    // failure the flag stays set, so SavePendingChanges returns false.
                    ViewIsModified = false;
                    View.FileName = fileName;
                    SetViewFileState(fileName);
                    SetViewStatus("File saved", 2000);

                    return true;
                }
            }
            catch (Exception ex)
            {
                View.ShowErrorDialog(ex.Message, "Error saving file");
            }

            return false;
        }
        /// <summary>
        /// Base versions do nothing: the default copy leaves the view unchanged, and the default
        /// read returns a new model without reading the view.
        /// </summary>
        protected virtual void CopyModelToView(TConfigModel model, TConfigView view)
        { }
        protected virtual TConfigModel CopyViewToModel(TConfigView view)
        {
            return new TConfigModel();
        }

        private void XMLSerialize(XmlWriter writer, TConfigModel model)
        {
            var ser = new XmlSerializer(typeof(TConfigModel));
            ser.Serialize(writer, model);
        }

        /// <summary>
        /// Writes through Version and ProductInfo, so the parameterless constructor must create
        /// both objects.
        /// </summary>
        protected virtual TConfigModel GetDefaultModel()
        {
            var model = new TConfigModel();
            model.Version.Major = 0x00;
            model.Version.Minor = 0x00;
            model.ProductInfo.Number = string.Empty;
            model.ProductInfo.Name = string.Empty;
            model.ProductInfo.Description = string.Empty;
            model.ProductInfo.Status = string.Empty;
            model.ProductInfo.Comment = string.Empty;
            return model;
        }
        protected virtual void SetViewFileState(string fileName)
        {
            string file = string.IsNullOrEmpty(fileName)
                ? "untitled.xml"
                : Path.GetFileName(fileName);

            const string modified = "*";

            string dirty = ViewIsModified ? modified : "";
            // For example, PublisherShort "P", ProductTitle "T", ToolTitle "Cfg", Version "1.2", a
            // modified view and "C:\x\a.xml" give "P - T Cfg v1.2 (*a.xml)".
            View.SetViewTitle($"{View.PublisherShort} - {View.ProductTitle} {View.ToolTitle} v{View.Version} ({dirty}{file})");
        }
        protected void SetViewStatus(string status, int timeout = 0)
        {
            View.Status = status;

            // The timeout is in milliseconds; with 0 the status stays until the next call.
            if (timeout == 0)
            {
                return; // no timeout, just one status update
            }
            
            var timer =
                new System.Timers.Timer(timeout);

            timer.Elapsed += (s, e) =>
            {
                // Stopping the timer inside the handler makes "Ready" appear once instead of at
                // every interval.
                timer.Stop();
                View.Status = "Ready";
            };

            timer.Start();
        }
        protected virtual bool ValidateView()
        {
            return true;
        }
        /// <summary>
        /// Checks run in a fixed order (validation, port choice, then user confirmation), and the
        /// model is built only after all three pass.
        /// </summary>
        protected void SaveToDevice(uint address)
        {
            if (!ValidateView())
            {
                return;
            }

            // The select prompt counts as no port.
            if (string.IsNullOrEmpty(View.SelectedSerialPort) || View.SelectedSerialPort == "== Select ==")
            {
                View.ShowWarningDialog("Please select a serial port.", null);
                return;
            }

            if (!View.ShowYesNoDialog($"You are about to change device configuration." + Environment.NewLine + "Are you sure?", "Confirm"))
            { 
                return; 
            }

            try
            {
                // "DummyCOM" is listed only when the view reports no device; with it nothing is
                // sent, yet the success dialog and status still show.
                if (View.SelectedSerialPort != "DummyCOM")
                {
                    var model = CopyViewToModel(View);
                    View.SaveConfigToDevice(View.SelectedSerialPort, address, model.ToByteArray());
                }

                View.ShowInfoDialog("Configuration saved to device.", "Configuration saved");
                SetViewStatus("Configuration saved to device", 2000);
            }
            catch (Exception ex)
            {
                // The view is switched to disconnected before the error is shown, and the error
                // names the selected port.
                Disconnect();
                View.ShowErrorDialog($"Failed to save to device on {View.SelectedSerialPort}, error: {ex.Message}", null);
            }
        }
        /// <summary>
        /// The base version only updates the view; subclasses can extend it.
        /// </summary>
        protected virtual void Disconnect()
        {
            View.ShowDisconnected();
        }
    }
}
