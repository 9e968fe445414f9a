using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace com.lanmeno.telvonia.ConfigModels.RS232Filter
{
    /// <summary>
    /// Configuration of the RS-232 filter as stored in the device's flash, a fixed little-endian
    /// layout of 972 bytes:
    /// 0 WIncrementalNumber, 2 WCRC, 4 ConfigType, 6 ConfigSize, 8 CBR (16-bit each),
    /// 10 KeepAlive, 11 KeepAliveDE (1 byte each, tenths of a second),
    /// 12 ten black list rule slots, 492 ten white list rule slots.
    /// A rule slot is 48 bytes: Data (32 ASCII bytes) then Name (16 ASCII bytes), each zero
    /// padded. Erased flash reads 0xFF, so a slot whose first byte is 0xFF or 0x00 is empty and a
    /// 0xFF keepalive is unset.
    /// </summary>
    public class SCConfigAdv
    {
        public const int RuleCount = 10;
        public const int DataLength = 32;
        public const int NameLength = 16;
        public const int Size = 12 + 2 * RuleCount * (DataLength + NameLength);

        public FlashHeader StFlashHeader { get; set; } = new FlashHeader();
        public ushort ConfigType { get; set; }
        public ushort ConfigSize { get; set; }
        public ushort CBR { get; set; }
        public byte KeepAlive { get; set; }
        public byte KeepAliveDE { get; set; }
        public List<RS232FilterConfigRule> BlackList { get; set; } = new List<RS232FilterConfigRule>();
        public List<RS232FilterConfigRule> WhiteList { get; set; } = new List<RS232FilterConfigRule>();

        public SCConfigAdv()
        { }

        /// <summary>
        /// Rules past RuleCount in either list are left out.
        /// </summary>
        public SCConfigAdv(RS232FilterConfigModel model)
        {
            ConfigType = model.ConfigType;
            ConfigSize = model.ConfigSize;
            CBR = model.CBR;
            KeepAlive = (byte)model.KeepAlive;
            KeepAliveDE = (byte)model.KeepAliveDE;
            BlackList.AddRange(model.BlackListBackend.Take(RuleCount));
            WhiteList.AddRange(model.WhiteListBackend.Take(RuleCount));
        }

        public byte[] ToByteArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(StFlashHeader.WIncrementalNumber);
                writer.Write(StFlashHeader.WCRC);
                writer.Write(ConfigType);
                writer.Write(ConfigSize);
                writer.Write(CBR);
                writer.Write(KeepAlive);
                writer.Write(KeepAliveDE);
                WriteRules(writer, BlackList);
                WriteRules(writer, WhiteList);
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
                ConfigType = reader.ReadUInt16();
                ConfigSize = reader.ReadUInt16();
                CBR = reader.ReadUInt16();
                KeepAlive = reader.ReadByte();
                KeepAliveDE = reader.ReadByte();
                BlackList = ReadRules(reader);
                WhiteList = ReadRules(reader);
            }
        }

        /// <summary>
        /// Unused slots are written erased (0xFF).
        /// </summary>
        private static void WriteRules(BinaryWriter writer, List<RS232FilterConfigRule> rules)
        {
            for (int i = 0; i < RuleCount; i++)
            {
                if (i < rules.Count)
                {
                    writer.Write(ToText(rules[i].Data, DataLength));
                    writer.Write(ToText(rules[i].Name, NameLength));
                }
                else
                {
                    writer.Write(Enumerable.Repeat((byte)0xFF, DataLength + NameLength).ToArray());
                }
            }
        }

        private static List<RS232FilterConfigRule> ReadRules(BinaryReader reader)
        {
            var rules = new List<RS232FilterConfigRule>();
            for (int i = 0; i < RuleCount; i++)
            {
                var data = reader.ReadBytes(DataLength);
                var name = reader.ReadBytes(NameLength);
                if (data[0] == 0xFF || data[0] == 0x00)
                {
                    continue;
                }

                rules.Add(new RS232FilterConfigRule { Data = FromText(data), Name = FromText(name) });
            }
            return rules;
        }

        /// <summary>
        /// ASCII bytes of the text, cut to the field length and zero padded.
        /// </summary>
        private static byte[] ToText(string text, int length)
        {
            var field = new byte[length];
            var bytes = Encoding.ASCII.GetBytes(text ?? string.Empty);
            System.Array.Copy(bytes, field, System.Math.Min(bytes.Length, length));
            return field;
        }

        /// <summary>
        /// Text up to the first 0x00 or 0xFF byte.
        /// </summary>
        private static string FromText(byte[] field)
        {
            int length = 0;
            while (length < field.Length && field[length] != 0x00 && field[length] != 0xFF)
            {
                length++;
            }
            return Encoding.ASCII.GetString(field, 0, length);
        }
    }
}
