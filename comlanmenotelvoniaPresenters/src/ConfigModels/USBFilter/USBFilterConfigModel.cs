using System.Collections.Generic;

namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// Deny (black list) and allow (white list) rules of the USB filter.
    /// </summary>
    public class USBFilterConfigModel : ConfigModel
    {
        public List<USBFilterConfigItem> BlackListBackend { get; set; } = new List<USBFilterConfigItem>();
        public List<USBFilterConfigItem> WhiteListBackend { get; set; } = new List<USBFilterConfigItem>();
    }
}
