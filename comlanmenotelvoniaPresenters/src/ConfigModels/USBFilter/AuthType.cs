namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// Kind of a password request: READ_WRITE checks the password, WRITE sets a new one.
    /// </summary>
    public enum AuthType : byte
    {
        READ_WRITE = 0x01,
        WRITE = 0x02
    }
}
