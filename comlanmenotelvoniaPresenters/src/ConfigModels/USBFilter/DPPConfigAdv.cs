using System.IO;
using System.Linq;

namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// Configuration of the USB filter as stored in the device's flash, a fixed little-endian
    /// layout of 964 bytes: 0 WIncrementalNumber, 2 WCRC (16-bit each), 4 five deny rule slots,
    /// 324 ten allow rule slots, each slot a 64-byte UsbDeviceFilterParam. The slots of a new
    /// structure are erased (0xFF).
    /// </summary>
    public class DPPConfigAdv
    {
        public const int DenyCount = 5;
        public const int AllowCount = 10;
        public const int Size = 4 + (DenyCount + AllowCount) * UsbDeviceFilterParam.Size;

        public FlashHeader StFlashHeader { get; set; } = new FlashHeader();
        public UsbDeviceFilterParam[] ArDPPFilterDeny { get; set; } = NewSlots(DenyCount);
        public UsbDeviceFilterParam[] ArDPPFilterAllow { get; set; } = NewSlots(AllowCount);

        public byte[] ToByteArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(StFlashHeader.WIncrementalNumber);
                writer.Write(StFlashHeader.WCRC);
                foreach (var param in ArDPPFilterDeny.Concat(ArDPPFilterAllow))
                {
                    param.Write(writer);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the structure from the start of data, which may be longer (a 1024-byte flash
        /// read); a shorter array throws.
        /// </summary>
        public void FromByteArray(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                StFlashHeader.WIncrementalNumber = reader.ReadUInt16();
                StFlashHeader.WCRC = reader.ReadUInt16();
                foreach (var param in ArDPPFilterDeny.Concat(ArDPPFilterAllow))
                {
                    param.Read(reader);
                }
            }
        }

        private static UsbDeviceFilterParam[] NewSlots(int count)
        {
            return Enumerable.Range(0, count).Select(i => new UsbDeviceFilterParam()).ToArray();
        }
    }
}
