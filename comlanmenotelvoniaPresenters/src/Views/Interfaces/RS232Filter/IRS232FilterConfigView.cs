using com.lanmeno.telvonia.ConfigModels.RS232Filter;
using System;
using System.Collections.Generic;

namespace com.lanmeno.telvonia.Views.Interfaces.RS232Filter
{
    /// <summary>
    /// Window of the RS-232 filter tool: baud rate and keepalive settings, black and white list
    /// rules, device logs, and reading and writing the board's configuration.
    /// </summary>
    public interface IRS232FilterConfigView : IConfigAppView
    {
        event EventHandler EventGetLogs;

        ushort ConfigType { get; set; }
        ushort ConfigSize { get; set; }

        /// <summary>
        /// Baud rate as a SettingsBaudRates description; null or empty clears it.
        /// </summary>
        string CBR { get; set; }

        /// <summary>
        /// Keepalive intervals in tenths of a second: 0 (off) or 5..50.
        /// </summary>
        decimal KeepAlive { get; set; }
        decimal KeepAliveOut { get; set; }

        List<RS232FilterConfigRule> RulesBlackList { get; set; }
        List<RS232FilterConfigRule> RulesWhiteList { get; set; }

        object DataSourceLogs { set; }
        string Firmware { set; }
        DeviceTypes DeviceType { set; }

        void SelectTabRules();
        void SelectTabLogs();

        SystemLogData[] GetSystemLog();
        bool ReadDeviceData(out SCConfigAdv sc, out string strError);
        bool WriteToDevice(SCConfigAdv sc, out string strError);
        void TryResetFactorySettings();
    }
}
