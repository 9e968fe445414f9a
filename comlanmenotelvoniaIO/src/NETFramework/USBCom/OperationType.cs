namespace com.lanmeno.telvonia.IO.NETFramework.USBCom
{
    /// <summary>
    /// Flags of a flash write chunk; the first chunk of an image carries INIT, the last one LAST.
    /// </summary>
    public enum OperationType : byte
    {
        /// <summary>
        /// Erase the configuration area before writing.
        /// </summary>
        INIT = 0x01,
        OVERWRITE = 0x02,
        /// <summary>
        /// Ends the write sequence.
        /// </summary>
        LAST = 0x04,
    }
}
