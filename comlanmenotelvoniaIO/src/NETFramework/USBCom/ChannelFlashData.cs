namespace com.lanmeno.telvonia.IO.NETFramework.USBCom
{
    /// <summary>
    /// One flash write chunk: OperationType flags, channel, flash address and the first UiDataSize
    /// bytes of Data (at most 256).
    /// </summary>
    public class ChannelFlashData
    {
        public byte COperation { get; set; }
        public byte UcChannel { get; set; }
        public uint UiAddress { get; set; }
        public byte[] Data { get; set; }
        public uint UiDataSize { get; set; }
    }
}
