/*
 * Windows Forms view that edits a black list and a white list of USB filter rules through two rule
 * editor controls, shows device logs in a grid, and talks to a device over the selected serial
 * port through one shared COMHandler. The constructor adds Get Logs toolbar and menu entries that
 * raise EventGetLogs, and ShowConnected and ShowDisconnected show or hide these device-only items.
 * Configuration is read in 32-byte blocks and written in 256-byte chunks from the same fixed
 * address. Logs are fetched by first asking for the critical and non-critical counts, then
 * requesting each log type in batches. Password methods read the secret that the matching
 * Show…Dialog call last collected, so that dialog must be shown before the matching Try… call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using com.lanmeno.telvonia.ConfigModels.USBFilter;
using com.lanmeno.telvonia.IO.NETFramework.USBCom;
using com.lanmeno.telvonia.Views.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.USBFilter;
using com.lanmeno.telvonia.Toolkit.Usbids;
using Toolkit.WinForms.Extensions;
using USBFilterConfigApp.Properties;
using Views.WinForms;

namespace USBFilterConfigApp
{
  public sealed partial class FormUSBFilterConfig
    : FormConfigBase,
      IUSBFilterConfigView, IConfigAppView
  {
    const string ProductGuid = "86F32ECE-94E9-4BE7-85E8-5E86DD0D7BA4";
    #region Events

    /// <summary>
    /// Created in the constructor rather than the designer; ShowConnected and ShowDisconnected
    /// toggle their visibility.
    /// </summary>
    readonly ToolStripButton ToolStripButtonGetLogs;
    readonly ToolStripMenuItem ToolStripMenuItemGetLogs;
    readonly ToolStripSeparator ToolStripSeparatorGetLogs1;
    readonly ToolStripSeparator ToolStripSeparatorGetLogs2;

    #region IUSBFilterConfigView

    /// <summary>
    /// Raised by both the toolbar button and the menu item, with this form as sender and no
    /// arguments.
    /// </summary>
    public event EventHandler EventGetLogs;

    #endregion

    #endregion

    #region Properties

    #region IUSBFilterConfigView

    [Browsable(false)]
    public List<USBFilterConfigItem> RulesBlackList
    {
      // Both rule lists live inside the editor controls, so reading this property returns the
      // editor's current list, including unsaved edits.
      get { return ctrlBlackRulesEditor.Rules; }
      set { ctrlBlackRulesEditor.Rules = value; }
    }

    [Browsable(false)]
    public List<USBFilterConfigItem> RulesWhiteList
    {
      get { return ctrlWhiteRulesEditor.Rules; }
      set { ctrlWhiteRulesEditor.Rules = value; }
    }

    [Browsable(false)]
    public object DataSourceLogs
    {
      get { return bindingSourceLogs.DataSource; }
      set
      {
        bindingSourceLogs.DataSource = value;
        // Clearing the grid's DataSource and assigning the binding source again makes the grid
        // rebind, so its columns pick up the new list.
        dataGridViewLogs.DataSource = null;
        dataGridViewLogs.DataSource = bindingSourceLogs;
      }
    }

    [Browsable(false)]
    public string ImportExportFileName
    {
      get { return Settings.Default.ImportExportFilename; }
      set { Settings.Default.ImportExportFilename = value; }
    }

    [Browsable(false)]
    public string Fw
    {
      // Set-only: the firmware text is only displayed in the toolbar text box, never read back.
      set { ToolStripTextBoxFw.Text = value; }
    }

    public string UsbIdFilename
    {
      // Relative path, so the file is looked up in the process's current working directory, not
      // necessarily beside the executable.
      get { return @".\usb.ids"; }
    }

    public string UsbClassFilename
    {
      get { return @".\UsbClasses.txt"; }
    }

    #endregion
    #endregion

    #region Fields
    /// <summary>
    /// One handler serves every device call; each method sets PortName from SelectedSerialPort
    /// first, so a new port selection takes effect on the next operation.
    /// </summary>
    readonly COMHandler _comHandler = new COMHandler();
    /// <summary>
    /// The dialogs live as long as the form, so the password entered in the last ShowDialog call is
    /// still there when a Try… method reads it.
    /// </summary>
    readonly FormEnterPasswordSecure EnterPasswordDialog = new FormEnterPasswordSecure();
    readonly FormNewPasswordSecure NewPasswordDialog = new FormNewPasswordSecure();
    readonly FormChangePasswordSecure ChangePasswordDialog = new FormChangePasswordSecure();
    #endregion
    #region Constructors

    public FormUSBFilterConfig()
    {
      InitializeComponent();

      // Set Icons.
      ToolStripButtonGetLogs = new ToolStripButton
      {
        Image = Resources.icons8_log_24,
        Text = "Get Logs"
      };
      ToolStripButtonGetLogs.Click += (s, e) =>
      {
        EventGetLogs?.Invoke(this, EventArgs.Empty);
      };
      ToolStripSeparatorGetLogs1 = new ToolStripSeparator();
      TopToolStrip.Items.Add(ToolStripSeparatorGetLogs1);
      TopToolStrip.Items.Add(ToolStripButtonGetLogs);

      ToolStripMenuItemGetLogs = new ToolStripMenuItem
      {
        Image = Resources.icons8_log_24, Text = "Get Logs"
      };
      ToolStripMenuItemGetLogs.Click += (s, e) =>
      {
        EventGetLogs?.Invoke(this, EventArgs.Empty);
      };
      ToolStripSeparatorGetLogs2 = new ToolStripSeparator();
      // The new menu item goes just after the admin separator in the Device menu, followed by its
      // own separator; if the separator key is absent, neither is inserted.
      var items = (MenuStrip.Items["deviceToolStripMenuItem"]
        as ToolStripMenuItem).DropDown.Items;
      var index = items.IndexOfKey("toolStripSeparatorAdmin");
      if (index >= 0)
      {
        items.Insert(index + 1, ToolStripMenuItemGetLogs);
        items.Insert(index + 2, ToolStripSeparatorGetLogs2);
      }

      System.Array.ForEach(
          new ToolStripItem[] {
              NewToolStripMenuItem, OpenToolStripMenuItem,
              ToolStripSeparatorSave, SaveToolStripMenuItem,
              SaveAsToolStripMenuItem, ToolStripSeparatorImpExp
          },
          i => i.Visible = false);
      System.Array.ForEach(
          new ToolStripItem[] {
              ToolStripSeparatorFile,
              ToolStripButtonLoadFromFile,
              ToolStripButtonSaveToFile,
              ToolStripMenuItemImport,
              ToolStripMenuItemExport,
              ToolStripSeparatorAfterImportExport
          },
          i => i.Visible = true);

      SetToolStripDisplayStyle(ToolStripItemDisplayStyle.Image);

      // Set file data.
      Guid = ProductGuid;

      // ConfigRulesEditor
      ctrlBlackRulesEditor.ViewModified += (s, e) => OnViewModified(EventArgs.Empty);
      ctrlWhiteRulesEditor.ViewModified += (s, e) => OnViewModified(EventArgs.Empty);

      // The Line# column has no DataPropertyName, so its value is computed here from the row
      // index: the first row (index 0) shows 1.
      dataGridViewLogs.CellFormatting += (s, e) =>
      {
        if (e.ColumnIndex == 0)
        {
          e.Value = e.RowIndex + 1; // Line #.
        }
      };
    }

    public void SetUsbIds(UsbIds value)
    {
      ctrlBlackRulesEditor.SetUsbIds(value);
      ctrlWhiteRulesEditor.SetUsbIds(value);
    }

    #region Overrides
    public override void ShowConnected()
    {
      // Show toolstrips we want.
      base.ShowConnected();

      // Add toolstrips we want, and put UI elements in a known state.
      this.UIThread(delegate
      {
        SuspendLayout();

        // These device-only items are made visible only while connected; ShowDisconnected hides
        // the first six again, but not ToolStripMenuItemRFD.
        Array.ForEach(
            new ToolStripItem[]
            {
              ToolStripButtonGetLogs,
              ToolStripMenuItemGetLogs,
              ToolStripSeparatorGetLogs1,
              ToolStripSeparatorGetLogs2,
              ToolStripTextBoxFw,
              ToolStripLabelFw,
              ToolStripMenuItemRFD,
            },
            i => i.Visible = true);

        Array.ForEach(
            new ToolStripItem[] {
                NewToolStripMenuItem, OpenToolStripMenuItem, ToolStripSeparatorSave, SaveToolStripMenuItem,
                SaveAsToolStripMenuItem, ToolStripSeparatorImpExp
            },
            i => i.Visible = false);

        OpenToolStripMenuItem.Enabled = true;
        NewToolStripMenuItem.Enabled = true;
        SaveToolStripMenuItem.Enabled = true;
        SaveAsToolStripMenuItem.Enabled = true;
        tabControlMain.SelectTab(tabPageRules);

        ResumeLayout();
      });
    }
    public override void ShowDisconnected()
    {
      base.ShowDisconnected();
      this.UIThread(delegate
      {
        ToolStripButtonGetLogs.Visible = false;
        ToolStripMenuItemGetLogs.Visible = false;
        ToolStripSeparatorGetLogs1.Visible = false;
        ToolStripSeparatorGetLogs2.Visible = false;
        ToolStripTextBoxFw.Visible = false;
        ToolStripLabelFw.Visible = false;
      });
    }
    #endregion

    #region IUSBFilterConfigView

    public void SelectTabLogs()
    {
      tabControlMain.SelectTab(tabPageLogs);
    }

    public void SelectTabsRules()
    {
      tabControlMain.SelectTab(tabPageRules);
    }

    public void SetTabRulesText(string text)
    {
      tabPageRules.Text = text;
    }

    public void SetTabRulesDirty(bool value)
    {
      // A trailing asterisk marks unsaved rules: any old one is removed, and one is added for true.
      if (tabPageRules.Text.EndsWith("*"))
        tabPageRules.Text = tabPageRules.Text.Substring(0, tabPageRules.Text.Length - 1);
      // Because any old asterisk is stripped first, calling this with true twice still gives
      // "Rules*", and false turns "Rules*" back into "Rules".
      if (value)
        tabPageRules.Text += "*";
    }

    public bool SelectImportExportFileForSave(string filter, out string filename)
    {
      return SelectFileForSave(
          Settings.Default.ImportExportFilename,
          filter, out filename);
    }

    public bool SelectImportExportFileForOpen(string filter, out string filename)
    {
      return SelectFileForOpen(
          Settings.Default.ImportExportFilename,
          filter, out filename);
    }

    /// <summary>
    /// Fails early with a message and a null result if no serial port is selected; nothing is sent
    /// to the device in that case.
    /// </summary>
    public bool ReadDeviceData(out DPPConfigAdv dt, out string strError)
    {
      if (string.IsNullOrEmpty(SelectedSerialPort))
      {
        dt = null;
        strError = "Please select a serial port.";
        return false;
      }

      uint len = 32;
      uint blocks = 32;
      var buffer = new byte[len * blocks];
      uint offset = 0;
      var cd = new GetData
      {
        UiAddress = 0x08100000,
        UcChannelNmb = (byte) ChannelNumber.CHANNEL_CONFIG_FW,
      };
      _comHandler.PortName = SelectedSerialPort;
      // Reads 32 blocks of 32 bytes, 1024 in all. For example, the third pass (i = 2) requests the
      // start address plus 64 and fills buffer bytes 64 to 95.
      for (var i = 0; i < blocks; i++)
      {
        // On any failed block the partly filled buffer is dropped and the handler's error text is
        // returned.
        if (!_comHandler.GetChannelData(cd, out strError))
        {
          dt = null;
          return false;
        }
        // The data of each block starts at byte 5 of the response row, so the first five bytes are
        // skipped.
        Array.Copy(cd.PucDataRow, 5,
          buffer, offset, len);
        offset += len;
        cd.UiAddress += len;
      }

      dt = new DPPConfigAdv();
      dt.FromByteArray(buffer);
      strError = null;
      return true;
    }

    public bool WriteToDevice(DPPConfigAdv dpp, out string strError)
    {
      if (dpp == null) throw new ArgumentNullException(nameof(dpp));

      strError = null;

      var configData = dpp.ToByteArray();

      _comHandler.PortName = SelectedSerialPort;
      uint address = 0x08100000;
      uint size = 0x100;  // 256 BUD
      var stream = new MemoryStream(configData);

      byte operation = (byte)OperationType.INIT;
      uint sizeToWrite = (uint)(stream.Length - stream.Position);

      // For 600 bytes this writes three chunks at start, start+0x100 and start+0x200, flagged
      // INIT, OVERWRITE, then OVERWRITE|LAST. Data of 256 bytes or less goes out as one INIT|LAST
      // chunk, and empty data writes nothing and returns true.
      while (sizeToWrite > 0)
      {
        // The chunk array is always 256 bytes, so a short final chunk is zero-padded and still
        // sent at its full 256-byte length.
        byte[] chunk = new byte[size];
        uint toRead = size;

        if (sizeToWrite <= size)
        {
          operation |= (byte)OperationType.LAST;
          toRead = sizeToWrite;
        }

        stream.Read(chunk, 0, (int)toRead);
        // Stops at the first failed chunk, so chunks already written stay on the device.
        if (!WriteChunk(chunk, address, operation, out strError))
        {
          return false;
        }

        operation = (byte)OperationType.OVERWRITE;
        sizeToWrite = (uint)(stream.Length - stream.Position);
        address += size;
      }
      return true;
    }

    /// <summary>
    /// Turns any exception from SetChannelData into a false result carrying the exception message,
    /// so WriteToDevice can report it through its out parameter.
    /// </summary>
    private bool WriteChunk(byte[] data, UInt32 address, byte operation, out string strError)
    {
      strError = null;
      var cd = new ChannelFlashData
      {
        COperation = operation,
        UcChannel = (byte)ChannelNumber.CHANNEL_CONFIG_FW,
        UiAddress = address,
        Data = data,
        UiDataSize = (UInt32)data.Length
      };
      try
      {
        _comHandler.SetChannelData(cd);
        return true;
      }
      catch (Exception e)
      {
        strError = e.Message;
        return false;
      }

    }

    public SystemLogData[] GetSystemLog()
    {
      try
      {
        var logList = new List<SystemLogData>();

        // The port stays open for the count request and all batch requests, and the finally block
        // closes it even when a read throws; the exception itself still reaches the caller.
        _comHandler.PortName = SelectedSerialPort;
        var logRequest = new SystemLogReq();

        var requestBytes = logRequest.ToByteArray();
        _comHandler.OpenPort();
        _comHandler.WriteMessage((byte)DPP_MSG_TYPE.SYS_LOG_REQ, requestBytes);
        var bReadInform = _comHandler.ReadMessage((byte)DPP_MSG_TYPE.SYS_LOG_INFORM_RSP);
        var inform = new SystemLogInform();
        inform.FromByteArray(bReadInform);

        // Critical logs (type 0) are fetched before non-critical ones (type 1), so the returned
        // array keeps that order.
        GetSystemLog(0, inform.NumberOfCriticalLogs, logList);
        GetSystemLog(1, inform.NumberOfNonCriticalLogs, logList);
        return logList.ToArray();
      }
      finally
      {
        _comHandler.ClosePort();
      }
    }

    /// <summary>
    /// Each response becomes one SystemLogData, so logList gains one entry per batch, not per
    /// event. If MaxEvents were 10, 25 logs would give requests for numbers 1–10, 11–20 and 21–25.
    /// </summary>
    private void GetSystemLog(byte logType, int numberOfLogs, List<SystemLogData> logList)
    {
      int restToRead = numberOfLogs;
      int logNumber = 1;

      while (restToRead > 0)
      {
        // A count of zero or less skips the loop and adds nothing.
        int numberToRead = (restToRead > SystemLogData.MaxEvents ? SystemLogData.MaxEvents : restToRead);
        var logRequest = new SystemLogReq
        {
          LogType = logType,
          StartedLogNumber = (byte)logNumber,
          NumberOfLogs = (byte)numberToRead
        };

        var requestBytes = logRequest.ToByteArray();
        _comHandler.WriteMessage((byte)DPP_MSG_TYPE.SYS_LOG_REQ, requestBytes);
        var bReadLog = _comHandler.ReadMessage((byte)DPP_MSG_TYPE.SYS_LOG_RSP);
        var log = new SystemLogData();

        log.FromByteArray(bReadLog);
        logList.Add(log);

        restToRead -= numberToRead;
        logNumber += numberToRead;
      }
    }

    public bool ShowEnterPasswordDialog()
    {
      return EnterPasswordDialog.ShowDialog() == DialogResult.OK;
    }

    public bool ShowNewPasswordDialog()
    {
      return NewPasswordDialog.ShowDialog() == DialogResult.OK;
    }

    public bool ShowChangePasswordDialog()
    {
      return ChangePasswordDialog.ShowDialog() == DialogResult.OK;
    }

    /// <summary>
    /// Sends the password from the last Enter Password dialog as a read-write request and returns
    /// the device's one-byte acknowledgement unchanged; the caller compares it with AuthResponse.
    /// </summary>
    public byte TrySendPassword()
    {
      return TrySendPasswordReq((byte)AuthType.READ_WRITE, EnterPasswordDialog.Password);
    }

    public byte TryNewPassword()
    {
      return TrySendPasswordReq((byte)AuthType.WRITE, NewPasswordDialog.Password);
    }

    public void TryChangePassword()
    {
      try
      {
        // The current password is checked first with a read-write request; only if that is
        // accepted is the new one sent as a write request. Each request opens and closes the port
        // on its own.
        if (TrySendPasswordReq((byte)AuthType.READ_WRITE, ChangePasswordDialog.CurrentPassword) != (byte)AuthResponse.OK)
        {
          ShowErrorDialog("Current password is incorrect.", "Change password failed.");
          return;
        }

        if (TrySendPasswordReq((byte)AuthType.WRITE, ChangePasswordDialog.NewPassword) != (byte)AuthResponse.OK)
        {
          ShowErrorDialog("New password was rejected", "Change password failed.");
          return;
        }

        ShowInfoDialog("Password changed successfully.", "Change password");

      }
      catch (Exception e)
      {
        // Any exception from either request is shown in an error dialog rather than passed to the
        // caller.
        ShowErrorDialog("Error: " + e.Message);
      }
    }

    public void TryResetFactorySettings()
    {
      try
      {
        _comHandler.PortName = SelectedSerialPort;
        _comHandler.OpenPort();
        // Sends a message with an empty payload and waits for no reply.
        _comHandler.WriteMessage((byte)DPP_MSG_TYPE.SYS_LOG_CLEAN, new byte[] { });
      }
      finally
      {
        // Errors while closing are swallowed, so an exception from opening or writing is the one
        // that reaches the caller.
        try
        {
          _comHandler.ClosePort();
        }
        catch { }
      }

    }

    private byte TrySendPasswordReq(byte req, SecureString password)
    {
      if (password == null) throw new ArgumentNullException(nameof(password));
      // One byte more than the character count; the last byte is never written and stays zero.
      byte[] pswd = new byte[password.Length + 1];

        IntPtr bstr = Marshal.SecureStringToBSTR(password);
        try
        {
            // Only the first byte of each two-byte character is copied into the request.
            for (var i = 0; i < password.Length; i++)
            {
                // The BSTR holds two-byte Unicode characters, so the
                // byte offset is twice the character offset.
                pswd[i] = Marshal.ReadByte(bstr + (i * 2));
            }

            _comHandler.PortName = SelectedSerialPort;
            _comHandler.OpenPort();

            byte[] passwordMsg = new AuthReqData(req, pswd).ToByteArray();

            _comHandler.WriteMessage((byte)DPP_MSG_TYPE.PASS_REQ, passwordMsg);
            return _comHandler.ReadAck();
        }
        finally
        {
            // Runs on success and on failure: closes the port, frees the unmanaged copy of the
            // password and zeroes the byte buffer.
            _comHandler.ClosePort();
            Marshal.FreeBSTR(bstr);
            if (pswd != null) Array.Clear(pswd, 0, pswd.Length);
        }
    }

    #endregion

    #endregion
  }
}
