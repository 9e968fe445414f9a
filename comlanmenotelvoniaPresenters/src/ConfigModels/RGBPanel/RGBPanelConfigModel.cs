using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace com.lanmeno.telvonia.ConfigModels.RGBPanel
{
    /// <summary>
    /// Colours of the RGB panel's channels. The device record is the channels' R, G and B bytes in
    /// channel order, three bytes a channel.
    /// </summary>
    public class RGBPanelConfigModel : ConfigModel
    {
        public List<ChannelColor> ChannelList { get; set; } = new List<ChannelColor>();

        /// <summary>
        /// The channels as an array; a copy of ChannelList, not stored in the file.
        /// </summary>
        [XmlIgnore]
        public ChannelColor[] Channels
        {
            get { return ChannelList.ToArray(); }
        }

        public override byte[] ToByteArray()
        {
            return ChannelList.SelectMany(c => new byte[] { c.R, c.G, c.B }).ToArray();
        }
    }
}
