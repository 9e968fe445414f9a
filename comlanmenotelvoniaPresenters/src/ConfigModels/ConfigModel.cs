namespace com.lanmeno.telvonia.ConfigModels
{
    /// <summary>
    /// Base of every tool's configuration: version and product information, stored in the XML
    /// configuration files, and the bytes written to a device.
    /// </summary>
    public class ConfigModel
    {
        public ConfigVersion Version { get; set; } = new ConfigVersion();
        public ConfigProductInfo ProductInfo { get; set; } = new ConfigProductInfo();

        public virtual byte[] ToByteArray()
        {
            return new byte[0];
        }
    }

    public class ConfigVersion
    {
        public byte Major { get; set; }
        public byte Minor { get; set; }
    }

    public class ConfigProductInfo
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string Comment { get; set; }
    }
}
