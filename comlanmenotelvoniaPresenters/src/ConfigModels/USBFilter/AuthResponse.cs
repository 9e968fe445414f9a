namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// Acknowledge code of an accepted password request.
    /// </summary>
    public enum AuthResponse : byte
    {
        OK = 0x00
    }
}
