/*
 * Immutable snapshot of a Bluetooth device: its id, its name, and flags for whether it is paired,
 * connected and connectable. All values are set once in the constructor.
 */
using System;

namespace com.lanmeno.telvonia.IO.Interfaces
{
    public sealed class BTDeviceInfo
    {
        public string Id { get; }
        public string Name { get; }
        public bool IsPaired { get; }
        public bool IsConnected { get; }
        public bool IsConnectable { get; }

        public BTDeviceInfo(string id, string name, bool isPaired, bool isConnected, bool isConnectable)
        {
            // An empty id is also rejected with ArgumentNullException. The name may be null.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            Id = id;
            Name = name;
            IsPaired = isPaired;
            IsConnected = isConnected;
            IsConnectable = isConnectable;
        }
    }
}
