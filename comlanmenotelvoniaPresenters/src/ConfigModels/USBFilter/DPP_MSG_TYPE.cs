namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// Message types of the USB filter's own commands.
    /// </summary>
    public enum DPP_MSG_TYPE : byte
    {
        PASS_REQ = 0x20,
        SYS_LOG_REQ = 0x21,
        SYS_LOG_INFORM_RSP = 0x22,
        SYS_LOG_RSP = 0x23,
        SYS_LOG_CLEAN = 0x24
    }
}
