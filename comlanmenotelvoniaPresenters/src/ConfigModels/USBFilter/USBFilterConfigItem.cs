namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// One allow or deny rule: the USB device descriptor values it matches, -1 meaning any value,
    /// an optional serial number and the rule's name.
    /// </summary>
    public class USBFilterConfigItem
    {
        public int DeviceClass { get; set; } = -1;
        public int DeviceSubClass { get; set; } = -1;
        public int DeviceProtocol { get; set; } = -1;
        public int Vid { get; set; } = -1;
        public int Pid { get; set; } = -1;
        public int DeviceBCD { get; set; } = -1;
        public string SerialNumber { get; set; } = string.Empty;
        public string RuleName { get; set; } = string.Empty;
    }
}
