/*
 * Converts one log reply between objects and bytes. ToByteArray writes LogType, the event count
 * and then each event with BinaryWriter, and FromByteArray reads the same layout back into a new
 * event list. Both directions measure times from the same Epoch, so a time survives the round trip
 * to whole seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace com.lanmeno.telvonia.ConfigModels
{
    /// <summary>
    /// One reply with logged events of one type: LogType (1 byte), the number of events (1 byte,
    /// at most 6), then per event its time as little-endian 32-bit seconds since 1970-01-01 and
    /// its EventId (1 byte); 2 + 5 * n bytes.
    /// </summary>
    public class SystemLogData
    {
        public const int MaxEvents = 6;

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        public byte LogType { get; set; }
        public List<SystemLogEvent> LogEvents { get; set; } = new List<SystemLogEvent>();

        public byte[] ToByteArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(LogType);
                // The count byte tells FromByteArray how many 5-byte events follow.
                writer.Write((byte)LogEvents.Count);
                foreach (var logEvent in LogEvents)
                {
                    // The cast drops fractions of a second, so 1970-01-01 00:01:30.7 is written as
                    // 90.
                    writer.Write((uint)(logEvent.EventDateTime - Epoch).TotalSeconds);
                    writer.Write(logEvent.EventId);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public void FromByteArray(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                LogType = reader.ReadByte();
                // A reply with count 2 must hold 2 + 2 * 5 = 12 bytes; a shorter array makes
                // BinaryReader throw EndOfStreamException inside the loop.
                int count = reader.ReadByte();
                // Replaces the list, so events from an earlier read are not kept.
                LogEvents = new List<SystemLogEvent>();
                for (int i = 0; i < count; i++)
                {
                    LogEvents.Add(new SystemLogEvent
                    {
                        EventDateTime = Epoch.AddSeconds(reader.ReadUInt32()),
                        EventId = reader.ReadByte()
                    });
                }
            }
        }
    }

    /// <summary>
    /// One event of a reply. EventId holds a value of the logging filter's EnumLogEvents, and an id
    /// the enum lacks is kept as read.
    /// </summary>
    public class SystemLogEvent
    {
        public DateTime EventDateTime { get; set; }
        public byte EventId { get; set; }
    }
}
