namespace com.lanmeno.telvonia.ConfigModels.RS232Filter
{
    /// <summary>
    /// The RS-232 filter's system log request and replies, in the layout the filters share.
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
