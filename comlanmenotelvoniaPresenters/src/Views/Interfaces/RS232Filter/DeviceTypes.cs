namespace com.lanmeno.telvonia.Views.Interfaces.RS232Filter
{
    /// <summary>
    /// Kind of RS-232 board, as reported in its hardware configuration: a plain passthrough
    /// isolator, or a filter whose rules and logs can be configured.
    /// </summary>
    public enum DeviceTypes
    {
        RS232Passthrough = 0,
        RS232FilterConfigurator = 1
    }
}
