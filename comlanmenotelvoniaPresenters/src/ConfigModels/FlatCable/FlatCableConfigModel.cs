using System;
using System.IO;
using System.Linq;
using System.Text;

namespace com.lanmeno.telvonia.ConfigModels.FlatCable
{
    /// <summary>
    /// Identity record of a cable module. On the device it is one fixed little-endian record of
    /// 50 bytes: PartNumber (16 ASCII bytes, zero padded), ModuleType, SubType, PrimaryType,
    /// PrimaryLength, SecondaryType, SecondaryLength, UsbType (1 byte each), SerialNumber (16 ASCII
    /// bytes, zero padded), Vendor, ResetSupported, WakeupSupported (1 byte each) and Epoch (8
    /// bytes). A byte field of 0xff is empty, as on erased flash.
    /// </summary>
    public class FlatCableConfigModel : ConfigModel
    {
        private const int TextLength = 16;

        public string PartNumber { get; set; } = string.Empty;
        public byte ModuleType { get; set; } = 0xff;
        public byte SubType { get; set; } = 0xff;
        public byte PrimaryType { get; set; } = 0xff;
        public byte PrimaryLength { get; set; } = 0xff;
        public byte SecondaryType { get; set; } = 0xff;
        public byte SecondaryLength { get; set; } = 0xff;
        public byte UsbType { get; set; } = 0xff;
        public string SerialNumber { get; set; } = string.Empty;
        public byte Vendor { get; set; } = 0xff;
        public byte ResetSupported { get; set; } = 0xff;
        public byte WakeupSupported { get; set; } = 0xff;

        /// <summary>
        /// Time of the last write to the device, in unix seconds.
        /// </summary>
        public long Epoch { get; set; }

        public override byte[] ToByteArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                WriteText(writer, PartNumber);
                writer.Write(ModuleType);
                writer.Write(SubType);
                writer.Write(PrimaryType);
                writer.Write(PrimaryLength);
                writer.Write(SecondaryType);
                writer.Write(SecondaryLength);
                writer.Write(UsbType);
                WriteText(writer, SerialNumber);
                writer.Write(Vendor);
                writer.Write(ResetSupported);
                writer.Write(WakeupSupported);
                writer.Write(Epoch);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the record from the start of data; a shorter array throws.
        /// </summary>
        public void FromByteArray(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                PartNumber = ReadText(reader);
                ModuleType = reader.ReadByte();
                SubType = reader.ReadByte();
                PrimaryType = reader.ReadByte();
                PrimaryLength = reader.ReadByte();
                SecondaryType = reader.ReadByte();
                SecondaryLength = reader.ReadByte();
                UsbType = reader.ReadByte();
                SerialNumber = ReadText(reader);
                Vendor = reader.ReadByte();
                ResetSupported = reader.ReadByte();
                WakeupSupported = reader.ReadByte();
                Epoch = reader.ReadInt64();
            }
        }

        /// <summary>
        /// Two records are equal when their whole device records, Epoch included, are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is FlatCableConfigModel other && ToByteArray().SequenceEqual(other.ToByteArray());
        }

        public override int GetHashCode()
        {
            return ToByteArray().Aggregate(17, (hash, b) => hash * 31 + b);
        }

        private static void WriteText(BinaryWriter writer, string text)
        {
            var bytes = new byte[TextLength];
            var textBytes = Encoding.ASCII.GetBytes(text ?? string.Empty);
            Array.Copy(textBytes, bytes, Math.Min(textBytes.Length, TextLength));
            writer.Write(bytes);
        }

        private static string ReadText(BinaryReader reader)
        {
            return Encoding.ASCII.GetString(reader.ReadBytes(TextLength)).TrimEnd('\0');
        }
    }
}
