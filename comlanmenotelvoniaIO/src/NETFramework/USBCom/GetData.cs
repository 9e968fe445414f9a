namespace com.lanmeno.telvonia.IO.NETFramework.USBCom
{
    /// <summary>
    /// One channel read: channel and flash address out, the 37-byte row back in PucDataRow (channel
    /// and little-endian address, then 32 data bytes).
    /// </summary>
    public class GetData
    {
        public byte UcChannelNmb { get; set; }
        public uint UiAddress { get; set; }
        public byte[] PucDataRow { get; set; }
    }
}
