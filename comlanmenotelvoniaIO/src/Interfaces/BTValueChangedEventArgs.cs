/*
 * Event data carrying a characteristic's id, the received bytes and their timestamp, all set only
 * by the constructor.
 */
using System;

namespace com.lanmeno.telvonia.IO.Interfaces
{
    public sealed class BTValueChangedEventArgs : EventArgs
    {
        public byte[] Buffer { get; private set; }
        public DateTimeOffset Timestamp { get; private set; }
        public Guid CharacteristicId { get; private set; }

        public BTValueChangedEventArgs(Guid characteristicId, byte[] buffer, DateTimeOffset timestamp)
        {
            CharacteristicId = characteristicId;
            // The buffer is stored as given, neither null-checked nor copied.
            Buffer = buffer;
            Timestamp = timestamp;
        }
    }
}
