namespace com.lanmeno.telvonia.ConfigModels.RGBPanel
{
    /// <summary>
    /// Colour of one panel channel.
    /// </summary>
    public class ChannelColor
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
    }
}
