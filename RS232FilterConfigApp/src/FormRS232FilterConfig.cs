/*
 * Builds the WinForms configuration window for RS-232 filter devices and carries out its
 * serial-port work. One COMHandler, pointed at the selected port before each use, serves four
 * jobs: reading the configuration block by block, writing it back in 256-byte chunks, paging
 * system logs out of the device, and sending a factory reset. DeviceType switches the window
 * between isolator mode and configurator mode, which shows or hides the rules group, the Logs tab
 * and the Get Logs commands. ShowConnected and ShowDisconnected reset the toolbars, child editors
 * and log table when the link changes. Edits in any child editor are raised as one ViewModified
 * event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ChannelCommands;
using RS232FilterConfigApp.Properties;
using Toolkit.WinForms.Extensions;
using com.lanmeno.telvonia.ConfigModels.RS232Filter;
using com.lanmeno.telvonia.IO.NETFramework.USBCom;
using com.lanmeno.telvonia.Views.Interfaces.RS232Filter;

namespace RS232FilterConfigApp
{
    /// <summary>
    /// The interface members are thin pass-throughs to the child editors and the log binding
    /// source, so their values live in those controls, not in this form.
    /// </summary>
    public sealed class FormRS232FilterConfig : Views.WinForms.FormConfigBase, IRS232FilterConfigView
    {
        /// <summary>
        /// Shared by every device operation. Each one sets PortName from SelectedSerialPort before
        /// calling it, so a port change takes effect on the next operation.
        /// </summary>
        readonly COMHandler _comHandler = new COMHandler();

        /// <summary>
        /// These four Get Logs items are created in the constructor rather than the designer, so
        /// they are readonly and always non-null after construction.
        /// </summary>
        readonly ToolStripButton ToolStripButtonGetLogs;
        readonly ToolStripMenuItem ToolStripMenuItemGetLogs;
        readonly ToolStripSeparator ToolStripSeparatorGetLogs1;
        readonly ToolStripSeparator ToolStripSeparatorGetLogs2;

        IContainer components;
        TabControl tabControlMain;
        TabPage tabPageLogs;
        DataGridView dataGridViewLogs;
        BindingSource bindingSourceLogs;
        DataGridViewTextBoxColumn clmLine;
        DataGridViewTextBoxColumn clmTimestamp;
        DataGridViewTextBoxColumn clmLogType;
        DataGridViewTextBoxColumn clmEvent;
        TabPage tabPageRules;
        GroupBox gbxSettings;
        CtrlSettings ctrlRS232FilterSettings;
        GroupBox gbxRules;
        SplitContainer splitContainer1;
        GroupBox gbxBlackList;
        CtrlRules ctrlBlackRulesEditor;
        GroupBox gbxWhiteList;
        CtrlRules ctrlWhiteRulesEditor;

        /// <summary>
        /// Raised with this form as sender by both the toolbar button and the Device menu item, so
        /// a listener cannot tell which one was used.
        /// </summary>
        public event EventHandler EventGetLogs;

        public ushort ConfigType { get; set; } = RS232FilterConfigModel.DefaultConfigType;
        public ushort ConfigSize { get; set; }

        #region IRS232FilterConfigView

        [Browsable(false)]
        public List<RS232FilterConfigRule> RulesBlackList
        {
            get => ctrlBlackRulesEditor.Rules;
            set => this.ctrlBlackRulesEditor.Rules = value;
        }

        [Browsable(false)]
        public List<RS232FilterConfigRule> RulesWhiteList
        {
            get => ctrlWhiteRulesEditor.Rules;
            set => this.ctrlWhiteRulesEditor.Rules = value;
        }

        [Browsable(false)]
        public object DataSourceLogs
        {
            get => bindingSourceLogs.DataSource;
            // The setter clears the grid's DataSource before assigning the same binding source
            // again. Reassigning an object the grid already holds would not count as a change, so
            // the null step forces a rebind.
            set
            {
                bindingSourceLogs.DataSource = value;
                dataGridViewLogs.DataSource = null;
                dataGridViewLogs.DataSource = bindingSourceLogs;
            }
        }

        [Browsable(false)]
        public string Firmware
        {
            // Write-only. The firmware string only goes to the tool strip text box, which
            // ShowConnected shows and ShowDisconnected hides.
            set => ToolStripTextBoxFw.Text = value;
        }

        public string CBR
        {
            get => ctrlRS232FilterSettings.CBR;
            set => ctrlRS232FilterSettings.CBR = value;
        }

        public decimal KeepAlive
        {
            get => ctrlRS232FilterSettings.KeepAlive;
            set => ctrlRS232FilterSettings.KeepAlive = value;
        }

        public decimal KeepAliveOut
        {
            get => ctrlRS232FilterSettings.KeepAliveOut;
            set => ctrlRS232FilterSettings.KeepAliveOut = value;
        }

        /// <summary>
        /// Backing field that only SetViewByDeviceType writes. ProductTitle and the Get Logs
        /// visibility in ShowConnected both read it.
        /// </summary>
        DeviceTypes _deviceType;
        public DeviceTypes DeviceType
        {
            get => _deviceType;
            // Setting the property rebuilds the title and the tab layout each time, even when the
            // value is unchanged.
            set => SetViewByDeviceType(value);
        }

        /// <summary>
        /// The tab pages are checked before being added or removed, so calling this again with the
        /// same type leaves the tabs unchanged. The title is rebuilt first because ProductTitle
        /// depends on _deviceType.
        /// </summary>
        void SetViewByDeviceType(DeviceTypes value)
        {
            _deviceType = value;

            SetViewTitle($"{PublisherShort} - {ProductTitle} {ToolTitle} v{Version}");

            // Only the configurator gets the rules group and the Logs tab. Every other device
            // type, including RS232Passthrough, gets the reduced view.
            if (_deviceType == DeviceTypes.RS232FilterConfigurator)
            {
                gbxRules.Visible = true;
                if (!tabControlMain.TabPages.Contains(tabPageLogs))
                    tabControlMain.TabPages.Add(tabPageLogs);
            }
            else
            {
                gbxRules.Visible = false;
                if (tabControlMain.TabPages.Contains(tabPageLogs))
                    tabControlMain.TabPages.Remove(tabPageLogs);
            }
        }

        /// <summary>
        /// Every type except RS232FilterConfigurator shows the isolator name. The value set from
        /// the designer is only used for the configurator.
        /// </summary>
        public override string ProductTitle
        {
            get
            {
                // если это изолятор, то меняем его на правильное название
                if (_deviceType != DeviceTypes.RS232FilterConfigurator)
                    return "RS-232 Passthrough Isolator";

                return base.ProductTitle;
            }
            set
            {
                base.ProductTitle = value;
            }
        }

        #endregion IRS232FilterConfigView

        public FormRS232FilterConfig()
        {
            // Must run first, because everything below touches controls and tool strips that it
            // creates.
            InitializeComponent();

            Guid = "C03B7222-FAB2-478E-B30E-CC6EBD693842";

            CustomizeProperties();

            #region Добавляем на панели инструментов кнопку Get Logs

            ToolStripButtonGetLogs = new ToolStripButton { Image = Resources.icons8_log_24, Text = "Get Logs" };
            // The handler reads EventGetLogs when it is clicked, so subscribers added after
            // construction are still reached.
            ToolStripButtonGetLogs.Click += (s, e) => EventGetLogs?.Invoke(this, EventArgs.Empty);
            ToolStripSeparatorGetLogs1 = new ToolStripSeparator();

            // The button is appended at the end of the tool strip, not placed next to Save.
            TopToolStrip.Items.Add(ToolStripSeparatorGetLogs1);
            TopToolStrip.Items.Add(ToolStripButtonGetLogs);

            // Only the font size changes to 10. The family is taken from each strip's existing
            // font.
            TopToolStrip.Font = new System.Drawing.Font(TopToolStrip.Font.FontFamily, 10);
            BottomToolStrip.Font = new System.Drawing.Font(BottomToolStrip.Font.FontFamily, 10);

            #endregion Добавляем на панели инструментов кнопку Get Logs

            MenuStrip.Font = new System.Drawing.Font(MenuStrip.Font.FontFamily, 10);

            #region Добавляем в меню Device пункт Get Logs

            ToolStripMenuItemGetLogs = new ToolStripMenuItem { Image = Resources.icons8_log_24, Text = "Get Logs" };
            ToolStripMenuItemGetLogs.Click += (s, e) => EventGetLogs?.Invoke(this, EventArgs.Empty);
            ToolStripSeparatorGetLogs2 = new ToolStripSeparator();

            // The as-cast is followed directly by .DropDown, so the base form must provide a
            // Device menu item under the key deviceToolStripMenuItem or the constructor throws.
            var items = (MenuStrip.Items["deviceToolStripMenuItem"] as ToolStripMenuItem).DropDown.Items;
            var index = items.IndexOfKey("toolStripSeparatorAdmin");
            // If the admin separator is missing from the Device menu, the Get Logs item and its
            // separator are never added.
            if (index >= 0)
            {
                // The menu item goes right after the admin separator, and its own separator
                // follows it.
                items.Insert(index + 1, ToolStripMenuItemGetLogs);
                items.Insert(index + 2, ToolStripSeparatorGetLogs2);
            }

            #endregion Добавляем в меню Device пункт Get Logs

            // The file-based New, Open and Save commands are hidden while the import/export and
            // load/save-to-file buttons are shown. ShowConnected hides the first group again after
            // base.ShowConnected.
            Array.ForEach(new ToolStripItem[] {
                NewToolStripMenuItem, OpenToolStripMenuItem, ToolStripSeparatorSave, SaveToolStripMenuItem, SaveAsToolStripMenuItem, ToolStripSeparatorImpExp }, i => i.Visible = false);

            Array.ForEach(new ToolStripItem[] {
                ToolStripSeparatorFile, ToolStripButtonLoadFromFile, ToolStripButtonSaveToFile, ToolStripMenuItemImport, ToolStripMenuItemExport, ToolStripSeparatorAfterImportExport }, i => i.Visible = true);

            SetToolStripDisplayStyle(ToolStripItemDisplayStyle.Image);

            #region События

            // The black list editor, the white list editor and the settings control all end in
            // OnViewModified with empty args, so listeners only learn that something changed, not
            // what.
            ctrlBlackRulesEditor.ViewModified += (s, e) => OnViewModified(EventArgs.Empty);
            ctrlWhiteRulesEditor.ViewModified += (s, e) => OnViewModified(EventArgs.Empty);

            dataGridViewLogs.CellFormatting += (s, e) =>
            {// отображаем в первом столбце порядковый номер записи
                // Column 0 is clmLine, which has no DataPropertyName, so this is its only value:
                // the first displayed row shows 1, the tenth shows 10. The number follows display
                // order, so re-sorting renumbers the rows.
                if (e.ColumnIndex == 0)
                    e.Value = e.RowIndex + 1;
            };

            ctrlRS232FilterSettings.ViewModified += CtrlRS232FilterSettings_ViewModified;

            #endregion События
        }

        private void CtrlRS232FilterSettings_ViewModified(object sender, EventArgs e)
        {
            OnViewModified(EventArgs.Empty);
        }

        /// <summary>
        /// The form starts in isolator mode, so the Logs tab and the rules group stay hidden until
        /// a device type is set.
        /// </summary>
        private void FormRS232FilterConfig_Load(object sender, EventArgs e)
        {
            // по умолчанию вид соответствует изоляторам
            SetViewByDeviceType(DeviceTypes.RS232Passthrough);
        }

        public override void ShowConnected()
        {
            base.ShowConnected();
            // base.ShowConnected runs on the calling thread before the body is handed to the
            // UIThread extension. SuspendLayout and ResumeLayout batch the many visibility changes
            // into one layout pass.
            this.UIThread(() =>
            {
                SuspendLayout();

                #region Кнопки тулбаров

                toolStripMenuItemChangePassword.Visible = false;

                Array.ForEach(new ToolStripItem[] { ToolStripTextBoxFw, ToolStripLabelFw, ToolStripMenuItemRFD }, i => i.Visible = true);
                // Get Logs is only shown when connected to a configurator. ShowDisconnected hides
                // these items again.
                Array.ForEach(new ToolStripItem[] { ToolStripButtonGetLogs, ToolStripMenuItemGetLogs, ToolStripSeparatorGetLogs1, ToolStripSeparatorGetLogs2 },
                                i => i.Visible = DeviceType == DeviceTypes.RS232FilterConfigurator);

                Array.ForEach(new ToolStripItem[] {
                    NewToolStripMenuItem, OpenToolStripMenuItem, ToolStripSeparatorSave, SaveToolStripMenuItem, SaveAsToolStripMenuItem, ToolStripSeparatorImpExp }, i => i.Visible = false);

                OpenToolStripMenuItem.Enabled = true;
                NewToolStripMenuItem.Enabled = true;
                SaveToolStripMenuItem.Enabled = true;
                SaveAsToolStripMenuItem.Enabled = true;

                #endregion Кнопки тулбаров

                // The settings control is switched on before it is told about the connection,
                // which mirrors the order in ShowDisconnected.
                ctrlRS232FilterSettings.ControlEnabled = true;

                ctrlRS232FilterSettings.ShowConnected();

                ctrlBlackRulesEditor.ShowСonnected();
                ctrlWhiteRulesEditor.ShowСonnected();

                // The cast assumes the log binding is a DataTable. Any other non-null source will
                // throw here.
                if (DataSourceLogs != null)
                    ((DataTable)DataSourceLogs).Clear();

                ResumeLayout();
            });
        }

        public override void ShowDisconnected()
        {
            base.ShowDisconnected();
            this.UIThread(() =>
            {
                // При каждом отключении, вид по умолчанию соответствует изоляторам
                DeviceType = DeviceTypes.RS232Passthrough;

                // отключение кнопок get logs
                ToolStripButtonGetLogs.Visible = false;
                ToolStripMenuItemGetLogs.Visible = false;
                ToolStripSeparatorGetLogs1.Visible = false;
                ToolStripSeparatorGetLogs2.Visible = false;

                ToolStripTextBoxFw.Visible = false;
                ToolStripLabelFw.Visible = false;

                ctrlRS232FilterSettings.ControlEnabled = false;

                ctrlRS232FilterSettings.ShowDisconnected();
                ctrlBlackRulesEditor.ShowDisconnected();
                ctrlWhiteRulesEditor.ShowDisconnected();

                if (DataSourceLogs != null)
                    ((DataTable)DataSourceLogs).Clear();
            });
        }

        public void SelectTabRules()
        {
            tabControlMain.SelectTab(tabPageRules);
        }

        public void SelectTabLogs()
        {
            // The Logs page is in the tab control only in configurator mode, since
            // SetViewByDeviceType removes it for every other type.
            tabControlMain.SelectTab(tabPageLogs);
        }

        /// <summary>
        /// On success sc holds the parsed configuration and strError is null. On failure sc is null
        /// and strError carries the message from the port check or from GetChannelData.
        /// </summary>
        public bool ReadDeviceData(out SCConfigAdv sc, out string strError)
        {
            // This returns before SetWait, so a missing port never leaves the wait indicator on.
            if (String.IsNullOrEmpty(SelectedSerialPort))
            {
                sc = null;
                strError = "Please select a serial port.";
                return false;
            }

            SetWait(true);

            // The config is read as 32 blocks of 32 bytes, 1024 bytes in all. The address moves by
            // 32 per block, from 0x8008000 to 0x80083E0 for the last block.
            var onceDataSize = 32U;
            var nBlocks = 32U;
            // The buffer size is fixed, so FromByteArray always gets 1024 bytes, whatever
            // ConfigSize holds.
            var configData = new byte[onceDataSize * nBlocks];
            var nDataCount = 0U;

            // One request object is reused for all blocks, so each block's payload must be copied
            // out before the next GetChannelData call and the address advanced after it.
            var channelData = new GetData
            {
                UiAddress = 0x8008000,
                UcChannelNmb = (byte)ChannelNumber.CHANNEL_CONFIG_FW
            };

            // The port name is set once before the loop. Every block goes to the same port.
            _comHandler.PortName = SelectedSerialPort;

            for (var i = 0; i < nBlocks; i++)
            {
                // Any failed read aborts the whole read and ends the wait.
                if (!_comHandler.GetChannelData(channelData, out strError))
                {
                    sc = null;
                    SetWait(false);
                    return false;
                }

                //заголовок не считаем, только конфигурацию
                Array.Copy(channelData.PucDataRow, 5, configData, nDataCount, onceDataSize);
                nDataCount += onceDataSize;
                channelData.UiAddress += onceDataSize;
            }

            sc = new SCConfigAdv();
            // Parsing happens only after all 32 blocks arrived, so a partial read never produces
            // an SCConfigAdv.
            sc.FromByteArray(configData);

            strError = null;

            SetWait(false);

            return true;
        }

        public bool WriteToDevice(SCConfigAdv sc, out string strError)
        {
            // Unlike a missing port in ReadDeviceData, a null config is a programming error and
            // throws.
            if (sc == null)
                throw new ArgumentNullException(nameof(sc));

            SetWait(true);
            strError = null;
            // The byte image from ToByteArray decides how many chunks are sent. ReadDeviceData, by
            // contrast, always reads a fixed 1024 bytes.
            var configData = sc.ToByteArray();
            _comHandler.PortName = SelectedSerialPort;

            //сам конфиг идет с адреса 0x8008000
            var addr = 0x8008000U;
            // Both read and write start at the same base address, so a written image lines up with
            // what ReadDeviceData reads back.
            const uint packSize = 0x100U;

            var ms = new System.IO.MemoryStream(configData);

            //аттрибут первой операции erase on start
            byte operation = (byte)(OperationType.INIT | OperationType.OVERWRITE);
            var dataleft = (uint)(ms.Length - ms.Position);
            // An empty ToByteArray result skips the loop, so nothing is sent to the device and the
            // method returns true.
            while (dataleft > 0)
            {
                // The buffer is always 256 bytes and WriteChunk sends its full length. A short
                // final chunk therefore goes out zero-padded to 256, while the address still moves
                // by a full 256.
                var chunk = new byte[packSize];
                var bytesToWrite = packSize;

                // For a 600-byte image: chunk 1 is 256 bytes at the base address with
                // INIT|OVERWRITE, chunk 2 is 256 bytes at +0x100 with OVERWRITE, and chunk 3 holds
                // 88 bytes at +0x200 with OVERWRITE|LAST, after which dataleft is 0.
                if (dataleft <= packSize)
                {
                    operation |= (byte)OperationType.LAST;
                    bytesToWrite = dataleft;
                }

                ms.Read(chunk, 0, (int)bytesToWrite);
                if (!WriteChunk(chunk, addr, operation, out strError))
                {
                    SetWait(false);
                    return false;
                }

                // Resetting to plain OVERWRITE here drops INIT, so no later chunk carries it.
                operation = (byte)OperationType.OVERWRITE;

                // Recomputed from the stream position, so the loop ends when the stream is fully
                // read, not by counting chunks.
                dataleft = (uint)(ms.Length - ms.Position);

                addr += packSize;
            }

            SetWait(false);

            return true;
        }

        /// <summary>
        /// This turns any exception from SetChannelData into a false return plus a message, so
        /// WriteToDevice can stop at the first failed chunk.
        /// </summary>
        bool WriteChunk(byte[] data, uint address, byte operation, out string strError)
        {
            strError = null;
            // UiDataSize follows the buffer length, which is always 256 when called from
            // WriteToDevice.
            var channelData = new ChannelFlashData
            {
                COperation = operation,
                UcChannel = (byte)ChannelNumber.CHANNEL_CONFIG_FW,
                UiAddress = address,
                Data = data,
                UiDataSize = (uint)data.Length
            };
            try
            {
                _comHandler.SetChannelData(channelData);
                return true;
            }
            catch(Exception ex)
            {
                strError = ex.Message;
                return false;
            }
        }

        void CustomizeProperties()
        {
        }

        /// <summary>
        /// The port stays open across the inform request and every paged log request. Critical
        /// entries always come before non-critical ones in the result. The finally block closes the
        /// port even when a read throws.
        /// </summary>
        public SystemLogData[] GetSystemLog()
        {
            try
            {
                SetWait(true);

                var logList = new List<SystemLogData>();

                _comHandler.PortName = SelectedSerialPort;

                // This first request is a default SystemLogReq, and its only use is to get the
                // SystemLogInform reply that holds the log counts.
                var data = new SystemLogReq().ToByteArray();

                // The port is opened once here and used by both private GetSystemLog calls. If
                // OpenPort throws, the finally block still runs ClosePort and SetWait(false).
                _comHandler.OpenPort();

                _comHandler.WriteMessage((byte)MessageType.SystemLogReq, data);
                var inform = _comHandler.ReadMessage((byte)MessageType.SystemLogInform);

                var logInform = new SystemLogInform();
                logInform.FromByteArray(inform);

                // The counts come from the SystemLogInform reply, so they must be parsed before
                // any log pages are requested.
                GetSystemLog((byte)SystemLogType.Critical, logInform.NumberOfCriticalLogs, logList);
                GetSystemLog((byte)SystemLogType.nonCritical, logInform.NumberOfNonCriticalLogs, logList);

                // The array holds one SystemLogData per reply, not per log entry. With 14 critical
                // and 0 non-critical logs it has 3 elements.
                return logList.ToArray();
            }
            finally
            {
                _comHandler.ClosePort();

                SetWait(false);
            }
        }

        /// <summary>
        /// Expects the port to be already open. It never opens or closes it, and is only called
        /// from inside the public GetSystemLog's try block.
        /// </summary>
        void GetSystemLog(byte logType, Int32 numberOfLogs, List<SystemLogData> logList)
        {
            var startLogNumber = 1;
            // A zero or negative count sends no requests. Each reply is parsed into a single
            // SystemLogData and added as one list item.
            while (numberOfLogs > 0)
            {
                // The device is asked for at most 6 entries per request, with 1-based numbering.
                // For 14 logs the requests are (1,6), (7,6) and (13,2). StartedLogNumber is cast
                // to byte, so numbering wraps after 255.
                var number = numberOfLogs > SystemLogData.MaxEvents ? SystemLogData.MaxEvents : numberOfLogs;
                var data = new SystemLogReq
                {
                    LogType = logType,
                    StartedLogNumber = (byte)startLogNumber,
                    NumberOfLogs = (byte)number
                }.ToByteArray();

                // Each request gets exactly one reply. ReadMessage is given the expected
                // SystemLogData type.
                _comHandler.WriteMessage((byte)MessageType.SystemLogReq, data);
                var log = _comHandler.ReadMessage((byte)MessageType.SystemLogData);

                var sysLog = new SystemLogData();
                sysLog.FromByteArray(log);

                logList.Add(sysLog);

                numberOfLogs -= number;
                // The start number moves by the count just requested, so after (1,6) the next
                // request starts at 7.
                startLogNumber += number;
            }
        }

        /// <summary>
        /// The reset message has an empty payload, and no reply is read.
        /// </summary>
        public void TryResetFactorySettings()
        {
            try
            {
                _comHandler.PortName = SelectedSerialPort;

                _comHandler.OpenPort();

                // The port is opened just for this one message and closed in the finally block.
                _comHandler.WriteMessage((byte)MessageType.ResetFactorySettings, new byte[0]);
            }
            finally
            {
                // Exceptions from closing are swallowed so they can't mask an error from OpenPort
                // or WriteMessage.
                try { _comHandler.ClosePort(); } catch { }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the binding source from InitializeComponent. The base class then
            // disposes the form and its child controls.
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The Rules page has the settings group docked at the top and a
        /// horizontal split below it with the black list above the white list. The Logs page holds
        /// a read-only grid with AutoGenerateColumns off, so only its four columns appear, three
        /// bound to Timestamp, LogType and Event. It also sets ProductTitle and Version for the
        /// title and hooks Load. SetChildIndex puts the tab control at index 0 so its Fill docking
        /// takes the space left by the base form's strips.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.tabControlMain = new TabControl();
            this.tabPageRules = new TabPage();
            this.gbxRules = new GroupBox();
            this.splitContainer1 = new SplitContainer();
            this.gbxBlackList = new GroupBox();
            this.gbxWhiteList = new GroupBox();
            this.gbxSettings = new GroupBox();
            this.tabPageLogs = new TabPage();
            this.dataGridViewLogs = new DataGridView();
            this.clmLine = new DataGridViewTextBoxColumn();
            this.clmTimestamp = new DataGridViewTextBoxColumn();
            this.clmLogType = new DataGridViewTextBoxColumn();
            this.clmEvent = new DataGridViewTextBoxColumn();
            this.bindingSourceLogs = new BindingSource(this.components);
            this.ctrlBlackRulesEditor = new CtrlRules();
            this.ctrlWhiteRulesEditor = new CtrlRules();
            this.ctrlRS232FilterSettings = new CtrlSettings();
            this.tabControlMain.SuspendLayout();
            this.tabPageRules.SuspendLayout();
            this.gbxRules.SuspendLayout();
            ((ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbxBlackList.SuspendLayout();
            this.gbxWhiteList.SuspendLayout();
            this.gbxSettings.SuspendLayout();
            this.tabPageLogs.SuspendLayout();
            ((ISupportInitialize)this.dataGridViewLogs).BeginInit();
            ((ISupportInitialize)this.bindingSourceLogs).BeginInit();
            this.SuspendLayout();
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPageRules);
            this.tabControlMain.Controls.Add(this.tabPageLogs);
            this.tabControlMain.Dock = DockStyle.Fill;
            this.tabControlMain.Location = new System.Drawing.Point(0, 55);
            this.tabControlMain.Margin = new Padding(4);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(856, 554);
            this.tabControlMain.TabIndex = 4;
            // 
            // tabPageRules
            // 
            this.tabPageRules.Controls.Add(this.gbxRules);
            this.tabPageRules.Controls.Add(this.gbxSettings);
            this.tabPageRules.Location = new System.Drawing.Point(4, 25);
            this.tabPageRules.Margin = new Padding(4);
            this.tabPageRules.Name = "tabPageRules";
            this.tabPageRules.Size = new System.Drawing.Size(848, 525);
            this.tabPageRules.TabIndex = 3;
            this.tabPageRules.Text = "Rules";
            this.tabPageRules.UseVisualStyleBackColor = true;
            // 
            // gbxRules
            // 
            this.gbxRules.Controls.Add(this.splitContainer1);
            this.gbxRules.Dock = DockStyle.Fill;
            this.gbxRules.Location = new System.Drawing.Point(0, 120);
            this.gbxRules.Name = "gbxRules";
            this.gbxRules.Size = new System.Drawing.Size(848, 405);
            this.gbxRules.TabIndex = 1;
            this.gbxRules.TabStop = false;
            this.gbxRules.Text = "Rules";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 18);
            this.splitContainer1.Margin = new Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.gbxBlackList);
            this.splitContainer1.Panel2.Controls.Add(this.gbxWhiteList);
            this.splitContainer1.Size = new System.Drawing.Size(842, 384);
            this.splitContainer1.SplitterDistance = 191;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 5;
            // 
            // gbxBlackList
            // 
            this.gbxBlackList.Controls.Add(this.ctrlBlackRulesEditor);
            this.gbxBlackList.Dock = DockStyle.Fill;
            this.gbxBlackList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbxBlackList.Location = new System.Drawing.Point(0, 0);
            this.gbxBlackList.Margin = new Padding(4);
            this.gbxBlackList.Name = "gbxBlackList";
            this.gbxBlackList.Padding = new Padding(4);
            this.gbxBlackList.Size = new System.Drawing.Size(842, 191);
            this.gbxBlackList.TabIndex = 0;
            this.gbxBlackList.TabStop = false;
            this.gbxBlackList.Text = "Black list ";
            // 
            // gbxWhiteList
            // 
            this.gbxWhiteList.Controls.Add(this.ctrlWhiteRulesEditor);
            this.gbxWhiteList.Dock = DockStyle.Fill;
            this.gbxWhiteList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbxWhiteList.Location = new System.Drawing.Point(0, 0);
            this.gbxWhiteList.Margin = new Padding(4);
            this.gbxWhiteList.Name = "gbxWhiteList";
            this.gbxWhiteList.Padding = new Padding(4);
            this.gbxWhiteList.Size = new System.Drawing.Size(842, 188);
            this.gbxWhiteList.TabIndex = 1;
            this.gbxWhiteList.TabStop = false;
            this.gbxWhiteList.Text = "White list";
            // 
            // gbxSettings
            // 
            this.gbxSettings.Controls.Add(this.ctrlRS232FilterSettings);
            this.gbxSettings.Dock = DockStyle.Top;
            this.gbxSettings.Location = new System.Drawing.Point(0, 0);
            this.gbxSettings.Margin = new Padding(4);
            this.gbxSettings.Name = "gbxSettings";
            this.gbxSettings.Padding = new Padding(4);
            this.gbxSettings.Size = new System.Drawing.Size(848, 120);
            this.gbxSettings.TabIndex = 0;
            this.gbxSettings.TabStop = false;
            this.gbxSettings.Text = "Settings";
            // 
            // tabPageLogs
            // 
            this.tabPageLogs.Controls.Add(this.dataGridViewLogs);
            this.tabPageLogs.Location = new System.Drawing.Point(4, 25);
            this.tabPageLogs.Margin = new Padding(4);
            this.tabPageLogs.Name = "tabPageLogs";
            this.tabPageLogs.Padding = new Padding(4);
            this.tabPageLogs.Size = new System.Drawing.Size(848, 535);
            this.tabPageLogs.TabIndex = 2;
            this.tabPageLogs.Text = "Logs";
            this.tabPageLogs.UseVisualStyleBackColor = true;
            // 
            // dataGridViewLogs
            // 
            this.dataGridViewLogs.AllowUserToAddRows = false;
            this.dataGridViewLogs.AllowUserToDeleteRows = false;
            this.dataGridViewLogs.AutoGenerateColumns = false;
            this.dataGridViewLogs.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewLogs.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridViewLogs.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewLogs.Columns.AddRange(new DataGridViewColumn[] {
                this.clmLine,
                this.clmTimestamp,
                this.clmLogType,
                this.clmEvent});
            this.dataGridViewLogs.DataSource = this.bindingSourceLogs;
            this.dataGridViewLogs.Dock = DockStyle.Fill;
            this.dataGridViewLogs.Location = new System.Drawing.Point(4, 4);
            this.dataGridViewLogs.Margin = new Padding(4);
            this.dataGridViewLogs.Name = "dataGridViewLogs";
            this.dataGridViewLogs.ReadOnly = true;
            this.dataGridViewLogs.RowHeadersVisible = false;
            this.dataGridViewLogs.Size = new System.Drawing.Size(840, 530);
            this.dataGridViewLogs.TabIndex = 0;
            // 
            // clmLine
            // 
            this.clmLine.HeaderText = "Line#";
            this.clmLine.Name = "clmLine";
            this.clmLine.ReadOnly = true;
            this.clmLine.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // clmTimestamp
            // 
            this.clmTimestamp.DataPropertyName = "Timestamp";
            dataGridViewCellStyle1.NullValue = null;
            this.clmTimestamp.DefaultCellStyle = dataGridViewCellStyle1;
            this.clmTimestamp.HeaderText = "Timestamp";
            this.clmTimestamp.Name = "clmTimestamp";
            this.clmTimestamp.ReadOnly = true;
            // 
            // clmLogType
            // 
            this.clmLogType.DataPropertyName = "LogType";
            this.clmLogType.HeaderText = "Log type";
            this.clmLogType.Name = "clmLogType";
            this.clmLogType.ReadOnly = true;
            // 
            // clmEvent
            // 
            this.clmEvent.DataPropertyName = "Event";
            this.clmEvent.HeaderText = "Event";
            this.clmEvent.Name = "clmEvent";
            this.clmEvent.ReadOnly = true;
            // 
            // ctrlBlackRulesEditor
            // 
            this.ctrlBlackRulesEditor.Dock = DockStyle.Fill;
            this.ctrlBlackRulesEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlBlackRulesEditor.Location = new System.Drawing.Point(4, 19);
            this.ctrlBlackRulesEditor.Margin = new Padding(4, 4, 4, 4);
            this.ctrlBlackRulesEditor.Name = "ctrlBlackRulesEditor";
            this.ctrlBlackRulesEditor.Rules = null;
            this.ctrlBlackRulesEditor.Size = new System.Drawing.Size(834, 168);
            this.ctrlBlackRulesEditor.TabIndex = 0;
            // 
            // ctrlWhiteRulesEditor
            // 
            this.ctrlWhiteRulesEditor.Dock = DockStyle.Fill;
            this.ctrlWhiteRulesEditor.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlWhiteRulesEditor.Location = new System.Drawing.Point(4, 19);
            this.ctrlWhiteRulesEditor.Margin = new Padding(4, 4, 4, 4);
            this.ctrlWhiteRulesEditor.Name = "ctrlWhiteRulesEditor";
            this.ctrlWhiteRulesEditor.Rules = null;
            this.ctrlWhiteRulesEditor.Size = new System.Drawing.Size(834, 165);
            this.ctrlWhiteRulesEditor.TabIndex = 0;
            // 
            // ctrlRS232FilterSettings
            // 
            this.ctrlRS232FilterSettings.CBR = "";
            this.ctrlRS232FilterSettings.Dock = DockStyle.Fill;
            this.ctrlRS232FilterSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlRS232FilterSettings.KeepAlive = new decimal(new int[] { 0, 0, 0, 0 });
            this.ctrlRS232FilterSettings.KeepAliveOut = new decimal(new int[] { 0, 0, 0, 0 });
            this.ctrlRS232FilterSettings.Location = new System.Drawing.Point(4, 19);
            this.ctrlRS232FilterSettings.Margin = new Padding(7, 4, 7, 4);
            this.ctrlRS232FilterSettings.Name = "ctrlRS232FilterSettings";
            this.ctrlRS232FilterSettings.Size = new System.Drawing.Size(840, 97);
            this.ctrlRS232FilterSettings.TabIndex = 0;
            // 
            // FormRS232FilterConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.ClientSize = new System.Drawing.Size(856, 636);
            this.Controls.Add(this.tabControlMain);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new Padding(4);
            this.Name = "FormRS232FilterConfig";
            this.ProductTitle = "RS-232 Filter Configurator";
            this.SerialPortItems = new string[0];
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Version = "1.03";
            this.Load += new EventHandler(this.FormRS232FilterConfig_Load);
            this.Controls.SetChildIndex(this.tabControlMain, 0);
            this.tabControlMain.ResumeLayout(false);
            this.tabPageRules.ResumeLayout(false);
            this.gbxRules.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.gbxBlackList.ResumeLayout(false);
            this.gbxWhiteList.ResumeLayout(false);
            this.gbxSettings.ResumeLayout(false);
            this.tabPageLogs.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridViewLogs).EndInit();
            ((ISupportInitialize)this.bindingSourceLogs).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
