/*
 * Lists what a configuration tool's presenter needs from its window. The window raises the events
 * below when the user acts, and the presenter answers through the properties and methods. Device
 * access also goes through the view, via GetFw and SaveConfigToDevice, so one mock can stand in
 * for both the window and the device.
 */
using com.lanmeno.telvonia.Presenters;
using System;

namespace com.lanmeno.telvonia.Views.Interfaces
{
    /// <summary>
    /// Window of a configuration tool: file and device commands, serial port selection, title,
    /// status and dialogs.
    /// </summary>
    public interface IConfigAppView
    {
        event EventHandler ViewLoaded;
        event EventHandler ViewClosing;
        event EventHandler ViewModified;
        event EventHandler NewFileEvent;
        event EventHandler OpenFileEvent;
        event EventHandler SaveFileEvent;
        event EventHandler SaveAsFileEvent;
        event EventHandler SerialPortRefreshEvent;
        event EventHandler ConnectEvent;
        event EventHandler DisconnectEvent;
        event EventHandler LoadFromDeviceEvent;
        event EventHandler SaveToDeviceEvent;
        event EventHandler ImportEvent;
        event EventHandler ExportEvent;
        event EventHandler ChangePasswordEvent;
        event EventHandler RFDEvent;

        string FileName { get; set; }
        string PublisherShort { get; }
        string ProductTitle { get; }
        string ToolTitle { get; }
        string Version { get; }
        /// <summary>
        /// Write-only, because the presenter only reports status and never reads it back.
        /// </summary>
        string Status { set; }

        // Serial port
        bool NoDevice { get; }
        string[] SerialPortNames { get; }
        /// <summary>
        /// Set by the presenter on a port refresh. The list starts with "== Select ==" and
        /// "DummyCOM", followed by SerialPortNames in sorted order.
        /// </summary>
        string[] SerialPortItems { set; }
        /// <summary>
        /// After a refresh this holds LastConnectedSerialPort if that port is listed, and "==
        /// Select ==" if it is not.
        /// </summary>
        string SelectedSerialPort { get; set; }
        string LastConnectedSerialPort { get; set; }

        void SetViewTitle(string title);
        void ConfirmViewClosing(bool confirm);
        void SaveSettings();
        void ShowConnected();
        void ShowDisconnected();

        // Dialogs
        void ShowErrorDialog(string message, string caption = null);
        void ShowWarningDialog(string message, string caption = null);
        void ShowInfoDialog(string message, string caption = null);
        bool ShowYesNoDialog(string message, string caption = null);
        DialogResult ShowYesNoCancelDialog(string message, string caption = null);
        bool SelectFileForOpen(string filter, out string fileName);
        bool SelectFileForSave(string filter, out string fileName);

        // Device
        (string fw, int deviceType) GetFw(string portName);
        /// <summary>
        /// address is the flash address the bytes are written to; the RGB panel tool passes
        /// 134252544.
        /// </summary>
        void SaveConfigToDevice(string portName, uint address, byte[] data);
    }
}
