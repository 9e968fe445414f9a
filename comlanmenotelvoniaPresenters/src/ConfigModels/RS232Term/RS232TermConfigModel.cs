namespace com.lanmeno.telvonia.ConfigModels.RS232Term
{
    /// <summary>
    /// File model of the serial terminal tool; it keeps only the base version and product
    /// information.
    /// </summary>
    public class RS232TermConfigModel : ConfigModel
    {
    }
}
