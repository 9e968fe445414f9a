/*
 * Holds one 64-byte rule slot of the USB filter's flash structure and moves it to and from a
 * binary stream. DPPConfigAdv calls Write and Read once per slot, deny slots first and then allow
 * slots, on one shared writer or reader. Each call must therefore use exactly Size bytes, in the
 * field order shown. Fields start at 0xFF, the value of erased flash.
 */
using System.IO;
using System.Linq;

namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// One rule slot of DPPConfigAdv, 64 little-endian bytes: ArSerialNumber (32 ASCII bytes),
    /// RuleName (20 ASCII bytes), BDeviceClass, BDeviceSubClass, BDeviceProtocol (1 byte each),
    /// IdVendor, IdProduct, BcdDevice (16-bit each), ChDeviceSpeed (1 byte), WChannelMask
    /// (16-bit). A new slot is erased: every byte 0xFF, which reads back as an empty slot.
    /// </summary>
    public class UsbDeviceFilterParam
    {
        public const int SerialNumberLength = 32;
        public const int RuleNameLength = 20;
        /// <summary>
        /// The 12 covers the fixed fields: three class bytes, three 16-bit ids (6 bytes), the speed
        /// byte and the 16-bit mask, so 3 + 6 + 1 + 2 = 12, and 32 + 20 + 12 = 64.
        /// </summary>
        public const int Size = SerialNumberLength + RuleNameLength + 12;

        public byte[] ArSerialNumber { get; set; } = Erased(SerialNumberLength);
        public byte[] RuleName { get; set; } = Erased(RuleNameLength);
        public byte BDeviceClass { get; set; } = 0xFF;
        public byte BDeviceSubClass { get; set; } = 0xFF;
        public byte BDeviceProtocol { get; set; } = 0xFF;
        public ushort IdVendor { get; set; } = 0xFFFF;
        public ushort IdProduct { get; set; } = 0xFFFF;
        public ushort BcdDevice { get; set; } = 0xFFFF;
        public byte ChDeviceSpeed { get; set; } = 0xFF;
        public ushort WChannelMask { get; set; } = 0xFFFF;

        /// <summary>
        /// The arrays are written as they are, so they must hold exactly SerialNumberLength and
        /// RuleNameLength bytes; otherwise every later slot shifts.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            writer.Write(ArSerialNumber);
            writer.Write(RuleName);
            writer.Write(BDeviceClass);
            writer.Write(BDeviceSubClass);
            writer.Write(BDeviceProtocol);
            writer.Write(IdVendor);
            writer.Write(IdProduct);
            writer.Write(BcdDevice);
            writer.Write(ChDeviceSpeed);
            writer.Write(WChannelMask);
        }

        /// <summary>
        /// Every field is replaced from the reader's position, in the same order Write uses.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            ArSerialNumber = reader.ReadBytes(SerialNumberLength);
            RuleName = reader.ReadBytes(RuleNameLength);
            BDeviceClass = reader.ReadByte();
            BDeviceSubClass = reader.ReadByte();
            BDeviceProtocol = reader.ReadByte();
            IdVendor = reader.ReadUInt16();
            IdProduct = reader.ReadUInt16();
            BcdDevice = reader.ReadUInt16();
            ChDeviceSpeed = reader.ReadByte();
            WChannelMask = reader.ReadUInt16();
        }

        private static byte[] Erased(int length)
        {
            return Enumerable.Repeat((byte)0xFF, length).ToArray();
        }
    }
}
