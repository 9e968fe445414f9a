using com.lanmeno.telvonia.ConfigModels.USBFilter;
using com.lanmeno.telvonia.Toolkit.Usbids;
using System;
using System.Collections.Generic;

namespace com.lanmeno.telvonia.Views.Interfaces.USBFilter
{
    /// <summary>
    /// Window of the USB filter tool: allow and deny rules, device logs, the password dialogs
    /// and requests, and reading and writing the board's configuration.
    /// </summary>
    public interface IUSBFilterConfigView : IConfigAppView
    {
        event EventHandler EventGetLogs;

        List<USBFilterConfigItem> RulesBlackList { get; set; }
        List<USBFilterConfigItem> RulesWhiteList { get; set; }

        object DataSourceLogs { set; }
        string Fw { set; }

        string UsbIdFilename { get; }
        string UsbClassFilename { get; }
        void SetUsbIds(UsbIds value);

        void SelectTabsRules();
        void SelectTabLogs();
        void SetTabRulesText(string text);

        /// <summary>
        /// The Show...Dialog methods return false when the user cancels.
        /// </summary>
        bool ShowEnterPasswordDialog();
        bool ShowNewPasswordDialog();
        bool ShowChangePasswordDialog();

        /// <summary>
        /// Sends the entered password and returns the device's acknowledge code.
        /// </summary>
        byte TrySendPassword();

        /// <summary>
        /// Sends the new password and returns the device's acknowledge code.
        /// </summary>
        byte TryNewPassword();
        void TryChangePassword();

        SystemLogData[] GetSystemLog();
        bool ReadDeviceData(out DPPConfigAdv dt, out string strError);
        bool WriteToDevice(DPPConfigAdv dpp, out string strError);
        void TryResetFactorySettings();
    }
}
