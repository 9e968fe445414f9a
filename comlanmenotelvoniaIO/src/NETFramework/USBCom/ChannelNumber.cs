namespace com.lanmeno.telvonia.IO.NETFramework.USBCom
{
    /// <summary>
    /// Board channels addressed by channel reads and flash writes.
    /// </summary>
    public enum ChannelNumber
    {
        CHANNEL_CONFIG_FW = 0,
    }
}
