using System.Collections.Generic;

namespace com.lanmeno.telvonia.ConfigModels.RS232Filter
{
    /// <summary>
    /// Settings and black and white list rules of the RS-232 filter. CBR is a SettingsBaudRates
    /// value (0xFFFF when unset), KeepAlive and KeepAliveDE are in tenths of a second (0 when
    /// off).
    /// </summary>
    public class RS232FilterConfigModel : ConfigModel
    {
        public const ushort DefaultConfigType = 0xBB;
        public const ushort UnsetCBR = 0xFFFF;

        public ushort ConfigType { get; set; } = DefaultConfigType;
        public ushort ConfigSize { get; set; } = SCConfigAdv.Size;
        public ushort CBR { get; set; } = UnsetCBR;
        public int KeepAlive { get; set; }
        public int KeepAliveDE { get; set; }
        public List<RS232FilterConfigRule> BlackListBackend { get; set; } = new List<RS232FilterConfigRule>();
        public List<RS232FilterConfigRule> WhiteListBackend { get; set; } = new List<RS232FilterConfigRule>();

        public RS232FilterConfigModel()
        { }

        /// <summary>
        /// Erased (0xFF) fields of the device structure keep this model's empty values, so a
        /// structure read from erased flash gives an empty model.
        /// </summary>
        public RS232FilterConfigModel(SCConfigAdv sc)
        {
            if (sc.ConfigType != 0xFFFF)
            {
                ConfigType = sc.ConfigType;
            }
            if (sc.ConfigSize != 0xFFFF)
            {
                ConfigSize = sc.ConfigSize;
            }
            CBR = sc.CBR;
            KeepAlive = sc.KeepAlive == 0xFF ? 0 : sc.KeepAlive;
            KeepAliveDE = sc.KeepAliveDE == 0xFF ? 0 : sc.KeepAliveDE;
            BlackListBackend.AddRange(sc.BlackList);
            WhiteListBackend.AddRange(sc.WhiteList);
        }
    }
}
