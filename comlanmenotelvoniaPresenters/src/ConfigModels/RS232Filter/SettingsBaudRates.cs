using System.ComponentModel;

namespace com.lanmeno.telvonia.ConfigModels.RS232Filter
{
    /// <summary>
    /// Baud rates of the filtered RS-232 line. The value is what the device stores as CBR; the
    /// description is the text shown to the user.
    /// </summary>
    public enum SettingsBaudRates
    {
        [Description("9600")]
        Baud9600 = 0,
        [Description("19200")]
        Baud19200 = 1,
        [Description("38400")]
        Baud38400 = 2,
        [Description("57600")]
        Baud57600 = 3,
        [Description("115200")]
        Baud115200 = 4
    }
}
