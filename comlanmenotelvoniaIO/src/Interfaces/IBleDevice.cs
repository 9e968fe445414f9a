using System;
using System.Threading.Tasks;

namespace com.lanmeno.telvonia.IO.Interfaces
{
    /// <summary>
    /// Bluetooth LE device access: discovery events, pairing, characteristic reads and writes, and
    /// notifications.
    /// </summary>
    public interface IBleDevice
    {
        // Discovery Events
        event EventHandler<BTDiscoveryEventArgs> Added;
        /// <summary>
        /// Updated and Removed carry the same device info type as Added, keyed by its Id.
        /// </summary>
        event EventHandler<BTDiscoveryEventArgs> Updated;
        event EventHandler<BTDiscoveryEventArgs> Removed;
        event EventHandler Completed;

        // Value Changed Event
        event EventHandler<BTValueChangedEventArgs> ValueChanged;

        // Disconnected
        event EventHandler Disconnected;

        // Discovery
        void DiscoveryStart();

        // Discovery
        void DiscoveryStop();

        // Bond Device
        //
        // bleDeviceId  - id of the ble device
        Task<(bool success, string errStr)> CustomPairConfirmOnlyAsync(string bleDeviceId);

        /// <summary>
        /// Returns a success flag with an error text instead of throwing.
        /// </summary>
        Task<(bool success, string errStr)> UnpairAsync(string bleDeviceId);

        // Read Characteristic Value
        Task<byte[]> ReadValueAsync(Guid serviceUuid, Guid characteristicId);

        // Write Characteristic Value
        Task WriteByteAsync(Guid serviceUuid, Guid characteristicId, byte value);

        // Write Characteristic Value
        Task WriteStringAsync(Guid serviceUuid, Guid characteristicId, string value);

        // Connect
        Task ConnectAsync(string bleDeviceId);

        // Disconnect
        Task DisconnectAsync();

        // Start getting values
        Task SubscribeForNotification(Guid serviceUuid, Guid characteristicUuid);

        // Stop getting values
        Task UnsubscribeForNotification(Guid characteristicId);
    }
}
