/*
 * Declares the push-to-talk configuration window: events report the user's actions (connect,
 * discover, save, close), while write-only properties and Show methods let the caller display
 * status, device details, battery level and progress.
 */
using com.lanmeno.telvonia.IO.Interfaces;
using ConfigModels.PTT;
using System;

namespace com.lanmeno.telvonia.Views.Interfaces.PTT
{
    /// <summary>
    /// Window of the push-to-talk button tool: discovered devices, connection state, the
    /// configuration editor and the Bluetooth device it works through.
    /// </summary>
    public interface IPTTConfigView
    {
        event EventHandler ViewLoaded;
        event EventHandler Connect;
        event EventHandler Disconnect;
        event EventHandler DiscoverStart;
        event EventHandler DiscoverStop;
        event EventHandler Save;
        event EventHandler TriggerChanged;
        event EventHandler FormClosing;

        IBleDevice BleView { get; }
        string Status { set; }
        string BTSelectedId { get; }
        string BTName { set; }
        string Model { set; }
        string FwVersion { set; }
        string Serial { set; }

        /// <summary>
        /// The trigger being edited, or null.
        /// </summary>
        object CurrentTrigger { get; }

        /// <summary>
        /// BTAddDevice adds one discovered device as an id with its display name, and
        /// BTClearDevices empties the list.
        /// </summary>
        void BTClearDevices();
        void BTAddDevice(string id, string name);

        void ShowStartDiscovering();
        void ShowStoptDiscovering();
        void ShowConnecting();
        void ShowConnected();
        void ShowDisconnecting();
        void ShowDisconnected();
        void ShowSaving();
        void ShowBatteryLevel(int percentage);
        void ShowMessage(string message);
        void ShowError(string message, string caption = null);
        void FormClose();

        /// <summary>
        /// Validated reports whether the editor's input is acceptable; GetConfigModel and
        /// SetConfigModel move a PTTConfigMessage out of and into the editor.
        /// </summary>
        bool Validated();
        PTTConfigMessage GetConfigModel();
        void SetConfigModel(PTTConfigMessage model);
    }
}
