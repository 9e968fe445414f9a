namespace com.lanmeno.telvonia.ConfigModels
{
    /// <summary>
    /// Head of a configuration stored in a device's flash, 4 bytes: WIncrementalNumber and WCRC,
    /// little-endian 16-bit each. WCRC is the inverted 16-bit sum of the structure's words taken
    /// while WCRC is 0.
    /// </summary>
    public class FlashHeader
    {
        public ushort WIncrementalNumber { get; set; }
        public ushort WCRC { get; set; }
    }
}
