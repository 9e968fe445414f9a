namespace com.lanmeno.telvonia.ConfigModels.RS232Filter
{
    /// <summary>
    /// One filter rule: the text that the filter looks for on the RS-232 line and the name the
    /// rule is shown under. On the device a rule takes a fixed slot of SCConfigAdv.
    /// </summary>
    public class RS232FilterConfigRule
    {
        public string Name { get; set; } = string.Empty;
        public string Data { get; set; } = string.Empty;
    }
}
