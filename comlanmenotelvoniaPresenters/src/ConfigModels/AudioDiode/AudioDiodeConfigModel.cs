using System.IO;

namespace com.lanmeno.telvonia.ConfigModels.AudioDiode
{
    /// <summary>
    /// Settings of the audio isolator: open, quiet and warning times for audio and microphone,
    /// mode, volume and interfaces. On the device they are one fixed little-endian record of 24
    /// bytes: InputIf, OutputIf, MicSupport (1 byte each), T, Qt, Wt, T1, Qt1, Wt1 (2 bytes each),
    /// then N, N1, M2S, MST, SRF, SAO, OpMode, Volume and SST (1 byte each).
    /// </summary>
    public class AudioDiodeConfigModel : ConfigModel
    {
        public enum EnumOpMode : byte
        {
            One,
            Two
        }

        public enum EnumInterfaceType : byte
        {
            Digital,
            Usb,
            Analog
        }

        public EnumInterfaceType InputIf { get; set; }
        public EnumInterfaceType OutputIf { get; set; }
        public bool MicSupport { get; set; }
        public ushort T { get; set; }
        public ushort Qt { get; set; }
        public ushort Wt { get; set; }
        public ushort T1 { get; set; }
        public ushort Qt1 { get; set; }
        public ushort Wt1 { get; set; }
        public byte N { get; set; }
        public byte N1 { get; set; }
        public bool M2S { get; set; }
        public byte MST { get; set; }
        public bool SRF { get; set; }
        public bool SAO { get; set; }
        public EnumOpMode OpMode { get; set; }
        public byte Volume { get; set; }
        public byte SST { get; set; }

        public override byte[] ToByteArray()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write((byte)InputIf);
                writer.Write((byte)OutputIf);
                writer.Write(MicSupport);
                writer.Write(T);
                writer.Write(Qt);
                writer.Write(Wt);
                writer.Write(T1);
                writer.Write(Qt1);
                writer.Write(Wt1);
                writer.Write(N);
                writer.Write(N1);
                writer.Write(M2S);
                writer.Write(MST);
                writer.Write(SRF);
                writer.Write(SAO);
                writer.Write((byte)OpMode);
                writer.Write(Volume);
                writer.Write(SST);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads the record from the start of data; bytes after it are ignored.
        /// </summary>
        public void FromByteArray(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                InputIf = (EnumInterfaceType)reader.ReadByte();
                OutputIf = (EnumInterfaceType)reader.ReadByte();
                MicSupport = reader.ReadBoolean();
                T = reader.ReadUInt16();
                Qt = reader.ReadUInt16();
                Wt = reader.ReadUInt16();
                T1 = reader.ReadUInt16();
                Qt1 = reader.ReadUInt16();
                Wt1 = reader.ReadUInt16();
                N = reader.ReadByte();
                N1 = reader.ReadByte();
                M2S = reader.ReadBoolean();
                MST = reader.ReadByte();
                SRF = reader.ReadBoolean();
                SAO = reader.ReadBoolean();
                OpMode = (EnumOpMode)reader.ReadByte();
                Volume = reader.ReadByte();
                SST = reader.ReadByte();
            }
        }
    }
}
