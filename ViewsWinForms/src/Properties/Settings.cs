/*
 * Stores the last connected serial port for each user, with an empty default. Default is a
 * synchronized wrapper, and changes reach disk only when Save is called.
 */
using System.Configuration;

namespace Views.WinForms.Properties
{
    /// <summary>
    /// User settings shared by the configuration windows.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastConnectedSerialPort
        {
            get => (string)this[nameof(LastConnectedSerialPort)];
            set => this[nameof(LastConnectedSerialPort)] = value;
        }
    }
}
