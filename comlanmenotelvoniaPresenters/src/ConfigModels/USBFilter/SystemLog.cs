namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// The USB filter's system log request and replies, in the layout the filters share.
    /// </summary>
    public class SystemLogReq : ConfigModels.SystemLogReq
    {
    }

    public class SystemLogInform : ConfigModels.SystemLogInform
    {
    }

    public class SystemLogData : ConfigModels.SystemLogData
    {
    }
}
