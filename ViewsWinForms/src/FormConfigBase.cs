/*
 * Base window for the configuration tools. It turns menu and tool strip clicks into view events
 * for a presenter, and offers back dialogs, status text, a wait indicator, connection display and
 * two device calls that share one COM handler. The presenter drives it through the IConfigAppView
 * members. The window raises ViewLoaded after load, ViewClosing before it closes, and
 * SerialPortRefreshEvent when the port list is opened or when the set of ports changes. A
 * once-a-second timer compares the current port names with the last snapshot. Derived forms show
 * the hidden file and firmware items and fill the client area.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;
using Toolkit.WinForms.Extensions;
using Views.WinForms.Properties;
using com.lanmeno.telvonia.IO.NETFramework.USBCom;
using com.lanmeno.telvonia.Views.Interfaces;
using PresenterDialogResult = com.lanmeno.telvonia.Presenters.DialogResult;

namespace Views.WinForms
{
    /// <summary>
    /// Window of a configuration tool: the File and Device menus, the port tool strip, the status
    /// strip, dialogs and the device calls shared by the tools. The tools fill in the client area.
    /// </summary>
    public class FormConfigBase : Form, IConfigAppView
    {
        /// <summary>
        /// One handler serves both device calls. Each call sets PortName first, so the last port
        /// used stays set between calls.
        /// </summary>
        readonly COMHandler _comHandler = new COMHandler();

        /// <summary>
        /// Read and written only through the virtual ProductTitle.
        /// </summary>
        string _productTitle;
        /// <summary>
        /// Set to true just before ViewClosing is raised and read right after it. A
        /// ConfirmViewClosing(false) call from a handler is the only way it turns false in time to
        /// cancel the close.
        /// </summary>
        bool _closeConfirmed;

        /// <summary>
        /// Looks for boards plugged in or removed while the window is open.
        /// </summary>
        readonly Timer _portWatchTimer = new Timer { Interval = 1000 };
        /// <summary>
        /// Snapshot of the port names seen last. It starts empty and is taken again in OnLoad
        /// before the timer starts, so the first tick compares against the real list.
        /// </summary>
        string[] _portNames = new string[0];

        #region Menu and tool strips

        /// <summary>
        /// Protected so derived windows can add, show or hide items. The private items further down
        /// are managed only by this class.
        /// </summary>
        protected MenuStrip MenuStrip;
        protected ToolStrip TopToolStrip;
        protected ToolStrip BottomToolStrip;

        protected ToolStripMenuItem NewToolStripMenuItem;
        protected ToolStripMenuItem OpenToolStripMenuItem;
        protected ToolStripSeparator ToolStripSeparatorSave;
        protected ToolStripMenuItem SaveToolStripMenuItem;
        protected ToolStripMenuItem SaveAsToolStripMenuItem;
        protected ToolStripSeparator ToolStripSeparatorImpExp;
        protected ToolStripMenuItem ToolStripMenuItemImport;
        protected ToolStripMenuItem ToolStripMenuItemExport;
        protected ToolStripSeparator ToolStripSeparatorAfterImportExport;
        protected ToolStripMenuItem toolStripMenuItemChangePassword;
        protected ToolStripMenuItem ToolStripMenuItemRFD;

        protected ToolStripSeparator ToolStripSeparatorFile;
        protected ToolStripButton ToolStripButtonLoadFromFile;
        protected ToolStripButton ToolStripButtonSaveToFile;

        /// <summary>
        /// Created hidden, so they appear only when a derived form shows them.
        /// </summary>
        protected ToolStripLabel ToolStripLabelFw;
        protected ToolStripTextBox ToolStripTextBoxFw;

        ToolStripMenuItem fileToolStripMenuItem;
        ToolStripMenuItem deviceToolStripMenuItem;
        ToolStripMenuItem connectToolStripMenuItem;
        ToolStripMenuItem disconnectToolStripMenuItem;
        ToolStripSeparator toolStripSeparatorDevice;
        ToolStripMenuItem loadFromDeviceToolStripMenuItem;
        ToolStripMenuItem saveToDeviceToolStripMenuItem;
        ToolStripSeparator toolStripSeparatorAdmin;
        ToolStripLabel toolStripLabelPort;
        ToolStripComboBox toolStripComboBoxPort;
        ToolStripButton toolStripButtonConnect;
        ToolStripButton toolStripButtonDisconnect;
        ToolStripSeparator toolStripSeparatorDeviceButtons;
        ToolStripButton toolStripButtonLoadFromDevice;
        ToolStripButton toolStripButtonSaveToDevice;
        ToolStripLabel toolStripLabelStatus;
        ToolStripProgressBar toolStripProgressBarWait;

        #endregion Menu and tool strips

        #region IConfigAppView events

        /// <summary>
        /// All of these use ?.Invoke, so nothing happens when no one has subscribed.
        /// </summary>
        public event EventHandler ViewLoaded;
        public event EventHandler ViewClosing;
        public event EventHandler ViewModified;
        public event EventHandler NewFileEvent;
        public event EventHandler OpenFileEvent;
        public event EventHandler SaveFileEvent;
        public event EventHandler SaveAsFileEvent;
        public event EventHandler SerialPortRefreshEvent;
        public event EventHandler ConnectEvent;
        public event EventHandler DisconnectEvent;
        public event EventHandler LoadFromDeviceEvent;
        public event EventHandler SaveToDeviceEvent;
        public event EventHandler ImportEvent;
        public event EventHandler ExportEvent;
        public event EventHandler ChangePasswordEvent;
        public event EventHandler RFDEvent;

        #endregion IConfigAppView events

        #region Properties

        [Browsable(false)]
        public string FileName { get; set; }

        /// <summary>
        /// Identifies the tool; each form sets its own.
        /// </summary>
        [Browsable(false)]
        public string Guid { get; set; }

        public string PublisherShort => "Telvonia";

        public virtual string ProductTitle
        {
            get => _productTitle;
            set => _productTitle = value;
        }

        public string ToolTitle => "Tool";

        public string Version { get; set; }

        /// <summary>
        /// Safe to set from any thread, e.g. from the timer that puts "Ready" back.
        /// </summary>
        [Browsable(false)]
        public string Status
        {
            set => this.UIThread(() => toolStripLabelStatus.Text = value);
        }

        public bool NoDevice => false;

        [Browsable(false)]
        public string[] SerialPortNames => SerialPort.GetPortNames();

        /// <summary>
        /// Replaces the whole drop-down list, and the current selection is cleared along with the
        /// old items.
        /// </summary>
        public string[] SerialPortItems
        {
            set
            {
                toolStripComboBoxPort.Items.Clear();
                toolStripComboBoxPort.Items.AddRange(value);
            }
        }

        [Browsable(false)]
        public string SelectedSerialPort
        {
            // With the DropDownList style the text is the selected item, or an empty string when
            // nothing is selected.
            get => toolStripComboBoxPort.Text;
            set => toolStripComboBoxPort.SelectedItem = value;
        }

        [Browsable(false)]
        public string LastConnectedSerialPort
        {
            // Kept in user settings. A change is written to disk only when SaveSettings runs.
            get => Settings.Default.LastConnectedSerialPort;
            set => Settings.Default.LastConnectedSerialPort = value;
        }

        #endregion Properties

        public FormConfigBase()
        {
            InitializeComponent();

            // Each item raises its event with this window as sender and empty arguments. A menu
            // item and its matching tool button raise the same event.
            NewToolStripMenuItem.Click += (s, e) => NewFileEvent?.Invoke(this, EventArgs.Empty);
            OpenToolStripMenuItem.Click += (s, e) => OpenFileEvent?.Invoke(this, EventArgs.Empty);
            SaveToolStripMenuItem.Click += (s, e) => SaveFileEvent?.Invoke(this, EventArgs.Empty);
            SaveAsToolStripMenuItem.Click += (s, e) => SaveAsFileEvent?.Invoke(this, EventArgs.Empty);
            ToolStripMenuItemImport.Click += (s, e) => ImportEvent?.Invoke(this, EventArgs.Empty);
            ToolStripMenuItemExport.Click += (s, e) => ExportEvent?.Invoke(this, EventArgs.Empty);
            // The file buttons raise ImportEvent and ExportEvent, not the Open or Save events, so
            // they act like the Import and Export menu items.
            ToolStripButtonLoadFromFile.Click += (s, e) => ImportEvent?.Invoke(this, EventArgs.Empty);
            ToolStripButtonSaveToFile.Click += (s, e) => ExportEvent?.Invoke(this, EventArgs.Empty);

            connectToolStripMenuItem.Click += (s, e) => ConnectEvent?.Invoke(this, EventArgs.Empty);
            toolStripButtonConnect.Click += (s, e) => ConnectEvent?.Invoke(this, EventArgs.Empty);
            disconnectToolStripMenuItem.Click += (s, e) => DisconnectEvent?.Invoke(this, EventArgs.Empty);
            toolStripButtonDisconnect.Click += (s, e) => DisconnectEvent?.Invoke(this, EventArgs.Empty);
            loadFromDeviceToolStripMenuItem.Click += (s, e) => LoadFromDeviceEvent?.Invoke(this, EventArgs.Empty);
            toolStripButtonLoadFromDevice.Click += (s, e) => LoadFromDeviceEvent?.Invoke(this, EventArgs.Empty);
            saveToDeviceToolStripMenuItem.Click += (s, e) => SaveToDeviceEvent?.Invoke(this, EventArgs.Empty);
            toolStripButtonSaveToDevice.Click += (s, e) => SaveToDeviceEvent?.Invoke(this, EventArgs.Empty);
            toolStripMenuItemChangePassword.Click += (s, e) => ChangePasswordEvent?.Invoke(this, EventArgs.Empty);
            ToolStripMenuItemRFD.Click += (s, e) => RFDEvent?.Invoke(this, EventArgs.Empty);

            // The port list is read again each time it is opened, so newly plugged boards show up.
            toolStripComboBoxPort.DropDown += (s, e) => SerialPortRefreshEvent?.Invoke(this, EventArgs.Empty);

            // A changed port list refreshes it too, so a port that disappears disconnects.
            _portWatchTimer.Tick += (s, e) =>
            {
                var names = SerialPortNames;
                // SetEquals ignores order and duplicates. For example, {COM3, COM1} checked
                // against a snapshot of {COM1, COM3} returns early and raises no refresh.
                if (new HashSet<string>(names).SetEquals(_portNames))
                    return;

                // The snapshot moves only here and in OnLoad. A refresh from opening the drop-down
                // leaves it unchanged.
                _portNames = names;
                SerialPortRefreshEvent?.Invoke(this, EventArgs.Empty);
            };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Taken before ViewLoaded and before the timer starts, so ports present at start are
            // never counted as a change.
            _portNames = SerialPortNames;
            ViewLoaded?.Invoke(this, EventArgs.Empty);
            // Started only after the ViewLoaded handlers return, so no timer refresh reaches the
            // presenter before them.
            _portWatchTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is released only on an explicit Dispose, not when disposing is false.
            if (disposing)
                _portWatchTimer.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// A ViewClosing handler that calls ConfirmViewClosing(false) keeps the window open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Defaults to allowing the close. With no ViewClosing handler, or a handler that never
            // calls ConfirmViewClosing, the window closes.
            _closeConfirmed = true;
            ViewClosing?.Invoke(this, EventArgs.Empty);
            if (!_closeConfirmed)
                e.Cancel = true;

            // Called after the decision, so FormClosing subscribers see the final Cancel value.
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Lets derived forms report edits to the presenter. An override that skips base never
        /// raises ViewModified.
        /// </summary>
        protected virtual void OnViewModified(EventArgs e)
        {
            ViewModified?.Invoke(this, e);
        }

        public void SetViewTitle(string title)
        {
            this.UIThread(() => Text = title);
        }

        /// <summary>
        /// Matters only while a ViewClosing handler is running, because the next close sets the
        /// flag back to true before asking.
        /// </summary>
        public void ConfirmViewClosing(bool confirm)
        {
            _closeConfirmed = confirm;
        }

        /// <summary>
        /// Writes every user setting, including LastConnectedSerialPort.
        /// </summary>
        public void SaveSettings()
        {
            Settings.Default.Save();
        }

        /// <summary>
        /// Shows the wait indicator and cursor while a device operation runs.
        /// </summary>
        public void SetWait(bool wait)
        {
            // The bar and the cursor change inside one UIThread call, so they switch together.
            this.UIThread(() =>
            {
                toolStripProgressBarWait.Visible = wait;
                Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
            });
        }

        /// <summary>
        /// Sets the display style of the top tool strip buttons. A button without an image keeps
        /// its text.
        /// </summary>
        public void SetToolStripDisplayStyle(ToolStripItemDisplayStyle style)
        {
            // Only ToolStripButton items change. The port label, combo box and separators keep
            // their style.
            foreach (ToolStripItem item in TopToolStrip.Items)
            {
                if (item is ToolStripButton)
                    item.DisplayStyle = item.Image == null ? ToolStripItemDisplayStyle.Text : style;
            }
        }

        /// <summary>
        /// Port selection and Connect are locked; the device commands and the admin items of the
        /// Device menu are available.
        /// </summary>
        public virtual void ShowConnected()
        {
            this.UIThread(() => SetConnectedState(true));
        }

        public virtual void ShowDisconnected()
        {
            this.UIThread(() => SetConnectedState(false));
        }

        /// <summary>
        /// Sets three groups. Port choice and Connect are enabled only when disconnected.
        /// Disconnect and the device load and save items are enabled only when connected. The admin
        /// items are shown or hidden rather than disabled, and their separator goes with them, so
        /// no stray separator is left while disconnected.
        /// </summary>
        void SetConnectedState(bool connected)
        {
            Array.ForEach(new ToolStripItem[] {
                toolStripComboBoxPort, connectToolStripMenuItem, toolStripButtonConnect }, i => i.Enabled = !connected);

            Array.ForEach(new ToolStripItem[] {
                disconnectToolStripMenuItem, toolStripButtonDisconnect, loadFromDeviceToolStripMenuItem, toolStripButtonLoadFromDevice,
                saveToDeviceToolStripMenuItem, toolStripButtonSaveToDevice }, i => i.Enabled = connected);

            Array.ForEach(new ToolStripItem[] {
                toolStripSeparatorAdmin, toolStripMenuItemChangePassword, ToolStripMenuItemRFD }, i => i.Visible = connected);
        }

        #region Dialogs

        public void ShowErrorDialog(string message, string caption = null)
        {
            // Each message box is owned by this window and uses a fixed caption when none is
            // given.
            MessageBox.Show(this, message, caption ?? "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowWarningDialog(string message, string caption = null)
        {
            MessageBox.Show(this, message, caption ?? "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public void ShowInfoDialog(string message, string caption = null)
        {
            MessageBox.Show(this, message, caption ?? "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public bool ShowYesNoDialog(string message, string caption = null)
        {
            return MessageBox.Show(this, message, caption ?? "Question", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                == System.Windows.Forms.DialogResult.Yes;
        }

        public PresenterDialogResult ShowYesNoCancelDialog(string message, string caption = null)
        {
            // Anything other than Yes or No maps to Cancel.
            switch (MessageBox.Show(this, message, caption ?? "Question", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
            {
                case System.Windows.Forms.DialogResult.Yes:
                    return PresenterDialogResult.Yes;
                case System.Windows.Forms.DialogResult.No:
                    return PresenterDialogResult.No;
                default:
                    return PresenterDialogResult.Cancel;
            }
        }

        /// <summary>
        /// Overload without a starting file name; it passes null on.
        /// </summary>
        public bool SelectFileForOpen(string filter, out string fileName)
        {
            return SelectFileForOpen(null, filter, out fileName);
        }

        public bool SelectFileForOpen(string initialFileName, string filter, out string fileName)
        {
            // The dialog is disposed when the using block ends, after SelectFile has already read
            // its file name.
            using (var dialog = new OpenFileDialog { Filter = filter, FileName = initialFileName })
                return SelectFile(dialog, out fileName);
        }

        public bool SelectFileForSave(string filter, out string fileName)
        {
            return SelectFileForSave(null, filter, out fileName);
        }

        public bool SelectFileForSave(string initialFileName, string filter, out string fileName)
        {
            using (var dialog = new SaveFileDialog { Filter = filter, FileName = initialFileName })
                return SelectFile(dialog, out fileName);
        }

        /// <summary>
        /// fileName is null whenever the user does not confirm with OK, so callers can check either
        /// the return value or the name.
        /// </summary>
        bool SelectFile(FileDialog dialog, out string fileName)
        {
            var selected = dialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK;
            fileName = selected ? dialog.FileName : null;
            return selected;
        }

        #endregion Dialogs

        #region Device

        /// <summary>
        /// Reads the board's hardware record. The firmware version is its four bytes from most to
        /// least significant in decimal, e.g. "10:11:12:19"; the device type is the hardware
        /// config byte.
        /// </summary>
        public (string fw, int deviceType) GetFw(string portName)
        {
            // Points the shared handler at the given port before reading, so each call can target
            // a different port.
            _comHandler.PortName = portName;
            var hwData = _comHandler.GetHwChannelData();
            var v = hwData.FwVersion;

            // Each byte is shifted down to the lowest position and the lower three are masked with
            // 0xFF. For example, FwVersion 0x01020304 gives "1:2:3:4".
            return ($"{v >> 24}:{(v >> 16) & 0xFF}:{(v >> 8) & 0xFF}:{v & 0xFF}", hwData.ResConfig);
        }

        /// <summary>
        /// Writes the data in 256-byte chunks from the given address. The first chunk is flagged
        /// INIT, the later ones OVERWRITE, and the chunk that reaches the end also LAST. A short
        /// last chunk is sent zero-padded to 256 bytes. A refused chunk throws and stops the write.
        /// </summary>
        public void SaveConfigToDevice(string portName, uint address, byte[] data)
        {
            // Every message carries a full buffer of this size, whatever the remaining length.
            const int chunkSize = 0x100;

            _comHandler.PortName = portName;
            // Starts as INIT and is replaced after the first send, which also drops any LAST flag
            // added to it.
            var operation = (byte)OperationType.INIT;

            // Empty data sends nothing, not even an INIT message.
            for (var offset = 0; offset < data.Length; offset += chunkSize)
            {
                var chunk = new byte[chunkSize];
                var count = Math.Min(chunkSize, data.Length - offset);
                // Example with 600 bytes: offset 0 sends 256 bytes as INIT, offset 256 sends 256
                // as OVERWRITE, and offset 512 sends 88 as OVERWRITE plus LAST. Data of 256 bytes
                // or less goes as a single message flagged INIT plus LAST.
                if (offset + count == data.Length)
                    operation |= (byte)OperationType.LAST;

                // A new array is allocated for each chunk, so the tail of a short chunk holds
                // zeros and never bytes left over from the previous chunk.
                Array.Copy(data, offset, chunk, 0, count);
                // UiAddress moves with the offset; for example, base 0x1000 and offset 0x200 give
                // 0x1200. UiDataSize stays 256 even for a short last chunk.
                _comHandler.SetChannelData(new ChannelFlashData
                {
                    COperation = operation,
                    UcChannel = (byte)ChannelNumber.CHANNEL_CONFIG_FW,
                    UiAddress = address + (uint)offset,
                    Data = chunk,
                    UiDataSize = chunkSize
                });

                // Every chunk after the first is OVERWRITE, and LAST is added again only on the
                // final one.
                operation = (byte)OperationType.OVERWRITE;
            }
        }

        #endregion Device

        /// <summary>
        /// Builds the strips and menus in code. Optional items are created hidden so derived forms
        /// can show them through the protected fields.
        /// </summary>
        void InitializeComponent()
        {
            this.MenuStrip = new MenuStrip();
            this.TopToolStrip = new ToolStrip();
            this.BottomToolStrip = new ToolStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem { Name = "fileToolStripMenuItem", Text = "&File" };
            this.NewToolStripMenuItem = new ToolStripMenuItem { Name = "newToolStripMenuItem", Text = "&New" };
            this.OpenToolStripMenuItem = new ToolStripMenuItem { Name = "openToolStripMenuItem", Text = "&Open..." };
            this.ToolStripSeparatorSave = new ToolStripSeparator { Name = "toolStripSeparatorSave" };
            this.SaveToolStripMenuItem = new ToolStripMenuItem { Name = "saveToolStripMenuItem", Text = "&Save" };
            this.SaveAsToolStripMenuItem = new ToolStripMenuItem { Name = "saveAsToolStripMenuItem", Text = "Save &As..." };
            this.ToolStripSeparatorImpExp = new ToolStripSeparator { Name = "toolStripSeparatorImpExp" };
            this.ToolStripMenuItemImport = new ToolStripMenuItem { Name = "toolStripMenuItemImport", Text = "&Import...", Visible = false };
            this.ToolStripMenuItemExport = new ToolStripMenuItem { Name = "toolStripMenuItemExport", Text = "&Export...", Visible = false };
            this.ToolStripSeparatorAfterImportExport = new ToolStripSeparator { Name = "toolStripSeparatorAfterImportExport", Visible = false };
            this.deviceToolStripMenuItem = new ToolStripMenuItem { Name = "deviceToolStripMenuItem", Text = "&Device" };
            this.connectToolStripMenuItem = new ToolStripMenuItem { Name = "connectToolStripMenuItem", Text = "&Connect" };
            this.disconnectToolStripMenuItem = new ToolStripMenuItem { Name = "disconnectToolStripMenuItem", Text = "&Disconnect" };
            this.toolStripSeparatorDevice = new ToolStripSeparator { Name = "toolStripSeparatorDevice" };
            this.loadFromDeviceToolStripMenuItem = new ToolStripMenuItem { Name = "loadFromDeviceToolStripMenuItem", Text = "&Load from device" };
            this.saveToDeviceToolStripMenuItem = new ToolStripMenuItem { Name = "saveToDeviceToolStripMenuItem", Text = "&Save to device" };
            this.toolStripSeparatorAdmin = new ToolStripSeparator { Name = "toolStripSeparatorAdmin" };
            this.toolStripMenuItemChangePassword = new ToolStripMenuItem { Name = "toolStripMenuItemChangePassword", Text = "Change &password..." };
            this.ToolStripMenuItemRFD = new ToolStripMenuItem { Name = "toolStripMenuItemRFD", Text = "&Reset to factory defaults" };
            this.toolStripLabelPort = new ToolStripLabel { Name = "toolStripLabelPort", Text = "Port:" };
            this.toolStripComboBoxPort = new ToolStripComboBox { Name = "toolStripComboBoxPort", DropDownStyle = ComboBoxStyle.DropDownList };
            this.toolStripButtonConnect = new ToolStripButton { Name = "toolStripButtonConnect", Text = "Connect" };
            this.toolStripButtonDisconnect = new ToolStripButton { Name = "toolStripButtonDisconnect", Text = "Disconnect" };
            this.toolStripSeparatorDeviceButtons = new ToolStripSeparator { Name = "toolStripSeparatorDeviceButtons" };
            this.toolStripButtonLoadFromDevice = new ToolStripButton { Name = "toolStripButtonLoadFromDevice", Text = "Load from device" };
            this.toolStripButtonSaveToDevice = new ToolStripButton { Name = "toolStripButtonSaveToDevice", Text = "Save to device" };
            this.ToolStripSeparatorFile = new ToolStripSeparator { Name = "toolStripSeparatorFile", Visible = false };
            this.ToolStripButtonLoadFromFile = new ToolStripButton { Name = "toolStripButtonLoadFromFile", Text = "Load from file", Visible = false };
            this.ToolStripButtonSaveToFile = new ToolStripButton { Name = "toolStripButtonSaveToFile", Text = "Save to file", Visible = false };
            this.toolStripLabelStatus = new ToolStripLabel { Name = "toolStripLabelStatus" };
            this.toolStripProgressBarWait = new ToolStripProgressBar { Name = "toolStripProgressBarWait", Style = ProgressBarStyle.Marquee, Visible = false };
            this.ToolStripTextBoxFw = new ToolStripTextBox { Name = "toolStripTextBoxFw", Alignment = ToolStripItemAlignment.Right, ReadOnly = true, Visible = false };
            this.ToolStripLabelFw = new ToolStripLabel { Name = "toolStripLabelFw", Alignment = ToolStripItemAlignment.Right, Text = "FW:", Visible = false };
            this.MenuStrip.SuspendLayout();
            this.TopToolStrip.SuspendLayout();
            this.BottomToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // MenuStrip
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.NewToolStripMenuItem,
                this.OpenToolStripMenuItem,
                this.ToolStripSeparatorSave,
                this.SaveToolStripMenuItem,
                this.SaveAsToolStripMenuItem,
                this.ToolStripSeparatorImpExp,
                this.ToolStripMenuItemImport,
                this.ToolStripMenuItemExport,
                this.ToolStripSeparatorAfterImportExport});
            this.deviceToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.connectToolStripMenuItem,
                this.disconnectToolStripMenuItem,
                this.toolStripSeparatorDevice,
                this.loadFromDeviceToolStripMenuItem,
                this.saveToDeviceToolStripMenuItem,
                this.toolStripSeparatorAdmin,
                this.toolStripMenuItemChangePassword,
                this.ToolStripMenuItemRFD});
            this.MenuStrip.Items.AddRange(new ToolStripItem[] {
                this.fileToolStripMenuItem,
                this.deviceToolStripMenuItem});
            this.MenuStrip.Name = "menuStrip";
            // 
            // TopToolStrip
            // 
            this.TopToolStrip.Items.AddRange(new ToolStripItem[] {
                this.toolStripLabelPort,
                this.toolStripComboBoxPort,
                this.toolStripButtonConnect,
                this.toolStripButtonDisconnect,
                this.toolStripSeparatorDeviceButtons,
                this.toolStripButtonLoadFromDevice,
                this.toolStripButtonSaveToDevice,
                this.ToolStripSeparatorFile,
                this.ToolStripButtonLoadFromFile,
                this.ToolStripButtonSaveToFile});
            this.TopToolStrip.Name = "topToolStrip";
            // 
            // BottomToolStrip
            // 
            this.BottomToolStrip.Dock = DockStyle.Bottom;
            this.BottomToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.BottomToolStrip.Items.AddRange(new ToolStripItem[] {
                this.toolStripLabelStatus,
                this.toolStripProgressBarWait,
                this.ToolStripTextBoxFw,
                this.ToolStripLabelFw});
            this.BottomToolStrip.Name = "bottomToolStrip";
            // 
            // FormConfigBase
            // 
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.BottomToolStrip);
            this.Controls.Add(this.TopToolStrip);
            this.Controls.Add(this.MenuStrip);
            this.MainMenuStrip = this.MenuStrip;
            this.Name = "FormConfigBase";
            this.MenuStrip.ResumeLayout(false);
            this.MenuStrip.PerformLayout();
            this.TopToolStrip.ResumeLayout(false);
            this.TopToolStrip.PerformLayout();
            this.BottomToolStrip.ResumeLayout(false);
            this.BottomToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
