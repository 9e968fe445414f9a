/*
 * Lists the event ids the RS-232 filter logs, each with a Description text. The log table shows
 * that text for a known id, and an id outside these values, such as 0x0A, appears as "Unspecified
 * (0x0A)".
 */
using System.ComponentModel;

namespace com.lanmeno.telvonia.ConfigModels.RS232Filter
{
    /// <summary>
    /// Event ids that the RS-232 filter writes to its system log.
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
        [Description("Data blocked by a black list rule")]
        BlackListBlocked = 0x05,
        /// <summary>
        /// Read as the EventId byte of a SystemLogEvent.
        /// </summary>
        [Description("Data blocked, no white list rule matched")]
        WhiteListBlocked = 0x06,
        [Description("Keepalive timeout")]
        KeepAliveTimeout = 0x07
    }
}
