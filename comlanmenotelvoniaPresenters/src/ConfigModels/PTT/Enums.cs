/*
 * Enums for the JSON messages of the PTT config model. StringEnumConverter writes each value by
 * its member name, so renaming a member changes the text in the JSON, while reordering members
 * does not.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ConfigModels.PTT
{
    /// <summary>
    /// Kinds of JSON message; written by name, e.g. "CONFIG".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MessageTypes
    {
        CONFIG,
        CONFIG_ACK
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Modes
    {
        ECHO
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Actions
    {
        KeyPress,
        CloseBT
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ButtonStates
    {
        /// <summary>
        /// Unknown comes first, so it is the value a field of this type holds before anything sets
        /// it.
        /// </summary>
        Unknown,
        Short,
        Long
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum States
    {
        Unknown,
        Idle
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum Events
    {
        Unknown,
        Keepalive,
        BatteryLow,
        BtConnected,
        BtDisconnected
    }
}
