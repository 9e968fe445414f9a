/*
 * Holds how many events of each log type the device has and converts them to and from 4 bytes with
 * BinaryWriter and BinaryReader, which use little-endian 16-bit values. Both methods put the
 * critical count first, so changing the order in only one of them would swap the counts.
 */
using System.IO;

namespace com.lanmeno.telvonia.ConfigModels
{
    /// <summary>
    /// Counts of the logged events, 4 bytes: NumberOfCriticalLogs and NumberOfNonCriticalLogs,
    /// little-endian 16-bit each.
    /// </summary>
    public class SystemLogInform
    {
        public ushort NumberOfCriticalLogs { get; set; }
        public ushort NumberOfNonCriticalLogs { get; set; }

        public byte[] ToByteArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(NumberOfCriticalLogs);
                writer.Write(NumberOfNonCriticalLogs);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public void FromByteArray(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                // Fewer than 4 bytes make ReadUInt16 throw EndOfStreamException, and bytes after
                // the fourth are ignored.
                NumberOfCriticalLogs = reader.ReadUInt16();
                NumberOfNonCriticalLogs = reader.ReadUInt16();
            }
        }
    }
}
