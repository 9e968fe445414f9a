namespace com.lanmeno.telvonia.ConfigModels
{
    /// <summary>
    /// Request for the system log, 3 bytes: LogType, StartedLogNumber (1-based), NumberOfLogs.
    /// NumberOfLogs 0 (as in a new request) asks for the counts, answered by SystemLogInform;
    /// otherwise the device answers with one SystemLogData of up to 6 events.
    /// </summary>
    public class SystemLogReq
    {
        public byte LogType { get; set; }
        public byte StartedLogNumber { get; set; }
        public byte NumberOfLogs { get; set; }

        public byte[] ToByteArray()
        {
            return new[] { LogType, StartedLogNumber, NumberOfLogs };
        }

        public void FromByteArray(byte[] data)
        {
            LogType = data[0];
            StartedLogNumber = data[1];
            NumberOfLogs = data[2];
        }
    }
}
