/*
 * Fixed 20-byte record describing one hardware channel: channel number, status, resource config,
 * 32-bit firmware version, 12-byte firmware signature and an error byte. Stream and byte-array
 * input chain to the private BinaryReader constructor. It reads the fields in that order and
 * passes them to the public constructor for validation. Serialize writes the fields back in the
 * same order.
 */
using System;
using System.IO;

namespace com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol
{
    public class HwChannelData
    {
        private const int SignatureRowLen = 12;

        public byte IChannelNum { get; }

        public byte HwStatus { get; }
        public byte ResConfig { get; }
        public uint FwVersion { get; }
        public byte[] FwSignature { get; } = new byte[SignatureRowLen];
        public byte Error { get; }

        /// <summary>
        /// This matches the serialized layout: 1 + 1 + 1 + 4 + 12 + 1 = 20 bytes.
        /// </summary>
        public static int SizeOf => 20;

        public HwChannelData(byte iChannelNum,
            byte hwStatus,
            byte resConfig,
            uint fwVersion,
            byte[] fwSignature,
            byte error)
        {
            IChannelNum = iChannelNum;
            HwStatus = hwStatus;
            ResConfig = resConfig;
            FwVersion = fwVersion;
            if (fwSignature == null)
            {
                throw new ArgumentNullException(nameof(fwSignature));
            }

            // A truncated stream also ends up here, because ReadBytes returns fewer than 12 bytes
            // at end of stream instead of throwing.
            if (fwSignature.Length != SignatureRowLen)
            {
                throw new ArgumentException($"Lenght of {nameof(SignatureRowLen)} is not {SignatureRowLen}");
            }

            // The signature is copied into the property's own array, so later changes to the
            // caller's array don't affect this record.
            fwSignature.CopyTo(FwSignature, 0);
            Error = error;
        }

        public HwChannelData(Stream s) : this(new BinaryReader(s ?? throw new ArgumentNullException(nameof(s))))
        {
        }

        public HwChannelData(byte[] bytes) : this(new MemoryStream(bytes ?? throw new ArgumentNullException(nameof(bytes))))
        {
        }

        private HwChannelData(BinaryReader r) : this(
            r.ReadByte(),
            r.ReadByte(),
            r.ReadByte(),
            r.ReadUInt32(),
            r.ReadBytes(SignatureRowLen),
            r.ReadByte())
        {
        }

        public void Serialize(Stream s)
        {
            var w = new BinaryWriter(s);

            w.Write(IChannelNum);
            w.Write(HwStatus);
            w.Write(ResConfig);
            w.Write(FwVersion);
            w.Write(FwSignature);
            w.Write(Error);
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
