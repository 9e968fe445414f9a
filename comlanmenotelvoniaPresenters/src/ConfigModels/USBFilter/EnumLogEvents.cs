/*
 * Lists the event ids of the USB filter log with their display texts. Ids 0x01 to 0x04 have the
 * same texts as in the RS-232 filter, but from 0x05 on they differ, so the same id reads
 * differently depending on which filter's log is shown. For example, 0x05 shows "USB device
 * blocked by a deny rule", and an id outside these values shows as "Unspecified" with its hex
 * value.
 */
using System.ComponentModel;

namespace com.lanmeno.telvonia.ConfigModels.USBFilter
{
    /// <summary>
    /// Event ids that the USB filter writes to its system log.
    /// </summary>
    public enum EnumLogEvents
    {
        [Description("Device started")]
        PowerUp = 0x01,
        [Description("Configuration updated")]
        ConfigurationUpdated = 0x02,
        [Description("Configuration CRC error")]
        ConfigurationCrcError = 0x03,
        [Description("Reset to factory defaults")]
        FactoryReset = 0x04,
        [Description("USB device blocked by a deny rule")]
        DeviceDenied = 0x05,
        [Description("USB device blocked, no allow rule matched")]
        DeviceNotAllowed = 0x06,
        [Description("USB device allowed")]
        DeviceAllowed = 0x07,
        [Description("Wrong password")]
        WrongPassword = 0x08,
        [Description("Password changed")]
        PasswordChanged = 0x09
    }
}
