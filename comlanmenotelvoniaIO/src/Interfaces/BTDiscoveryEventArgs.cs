/*
 * Event data for discovery events, wrapping one BTDeviceInfo. The constructor rejects a null
 * device.
 */
using System;

namespace com.lanmeno.telvonia.IO.Interfaces
{
    public sealed class BTDiscoveryEventArgs : EventArgs
    {
        public BTDeviceInfo BTDeviceInfo { get; }

        public BTDiscoveryEventArgs(BTDeviceInfo deviceInfo)
        {
            BTDeviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
        }
    }
}
