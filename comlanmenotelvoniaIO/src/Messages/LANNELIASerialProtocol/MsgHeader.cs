/*
 * Eight-byte frame header: preamble, command id, two 16-bit fields and the payload length.
 * Serializing writes zeros for the two middle fields. Parsing checks the preamble, skips those
 * fields and keeps only the command id and data length.
 */
using System;
using System.IO;

namespace com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol
{
    internal class MsgHeader
    {
        private const byte Preamble = 0xAA;

        public byte CommandId { get; }
        public ushort DataLength { get; }

        public MsgHeader(byte commandId, ushort dataLength)
        {
            CommandId = commandId;
            DataLength = dataLength;
        }

        public MsgHeader(Stream s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            var r = new BinaryReader(s);

            var preamble = r.ReadByte();
            // A frame that does not start with the preamble fails with SerializationException
            // before anything else is read.
            if (preamble != Preamble)
            {
                throw new SerializationException("Illegal preamble value.");
            }

            CommandId = r.ReadByte();
            r.ReadUInt16(); // CmdStatus
            r.ReadUInt16(); // AckCode
            DataLength = r.ReadUInt16();
        }

        public void Serialize(Stream s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            var w = new BinaryWriter(s);

            w.Write(Preamble);
            w.Write(CommandId);
            // BinaryWriter writes multi-byte fields little-endian, so a data length of 5 goes out
            // as 05 00.
            w.Write((ushort)0); // CmdStatus
            w.Write((ushort)0); // AckCode
            w.Write(DataLength);
        }

        public byte[] GetBytes()
        {
            using (var s = new MemoryStream())
            {
                Serialize(s);
                return s.ToArray();
            }
        }
    }
}
