namespace ChannelCommands
{
    /// <summary>
    /// Command ids of the board's serial channel commands, carried in the frame header.
    /// </summary>
    public enum MessageType : byte
    {
        GetHwChannelData = 0x01,
        GetChannelData = 0x02,
        SetChannelData = 0x03,

        // System log
        SystemLogReq = 0x10,
        SystemLogInform = 0x11,
        SystemLogData = 0x12,

        ResetFactorySettings = 0x13,
    }
}
