// RS-232 filter commands of the stand-in board (see Board.cs): the system log and the reset to
// factory defaults.
using System;
using System.IO;
using System.Linq;
using ChannelCommands;
using com.lanmeno.telvonia.ConfigModels.RS232Filter;
using com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol;

namespace com.lanmeno.telvonia.Stubs
{
    /// <summary>
    /// The RS-232 filter's log and reset commands. Option --log names a text file of the logged
    /// events, one "type,unix-seconds,event-id" line each (type 0 critical, 1 info; numbers in
    /// decimal; empty lines and lines starting with # are skipped); without it the log is empty.
    /// The events of a type are numbered from 1 in the order of the file.
    /// </summary>
    public partial class Board
    {
        private const uint RS232ConfigAddress = 0x08008000;

        /// <summary>
        /// All logged events, one SystemLogData per log type, indexed by the type.
        /// </summary>
        private SystemLogData[] _systemLog;

        partial void AddRS232Handlers()
        {
            _systemLog = new[] { new SystemLogData { LogType = 0 }, new SystemLogData { LogType = 1 } };

            var path = Option("log", null);
            var lines = path == null ? new string[0] : File.ReadAllLines(path);
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var fields = line.Split(',');
                _systemLog[byte.Parse(fields[0])].LogEvents.Add(new SystemLogEvent
                {
                    EventDateTime = new DateTime(1970, 1, 1).AddSeconds(uint.Parse(fields[1])),
                    EventId = byte.Parse(fields[2])
                });
            }

            _handlers[(byte)MessageType.SystemLogReq] = GetSystemLog;
            _handlers[(byte)MessageType.ResetFactorySettings] = ResetFactorySettings;
        }

        /// <summary>
        /// A SystemLogReq with NumberOfLogs 0 is answered with the counts (SystemLogInform), any
        /// other with one SystemLogData holding the events from StartedLogNumber on, at most
        /// NumberOfLogs and at most 6. An unknown log type is refused with IllegalCode.
        /// </summary>
        private void GetSystemLog(byte[] payload)
        {
            if (payload.Length != 3)
            {
                Ack(EnumErrorAcknowledge.LengthError);
                return;
            }

            var request = new SystemLogReq();
            request.FromByteArray(payload);
            if (request.NumberOfLogs == 0)
            {
                var inform = new SystemLogInform
                {
                    NumberOfCriticalLogs = (ushort)_systemLog[0].LogEvents.Count,
                    NumberOfNonCriticalLogs = (ushort)_systemLog[1].LogEvents.Count
                };
                Reply((byte)MessageType.SystemLogInform, inform.ToByteArray());
                return;
            }

            if (request.LogType >= _systemLog.Length)
            {
                Ack(EnumErrorAcknowledge.IllegalCode);
                return;
            }

            var page = new SystemLogData
            {
                LogType = request.LogType,
                LogEvents = _systemLog[request.LogType].LogEvents
                    .Skip(request.StartedLogNumber - 1)
                    .Take(Math.Min((int)request.NumberOfLogs, SystemLogData.MaxEvents))
                    .ToList()
            };
            Reply((byte)MessageType.SystemLogData, page.ToByteArray());
        }

        /// <summary>
        /// Erases the RS-232 configuration and ends any write sequence. The command gets no
        /// reply: the program sends it and closes the port.
        /// </summary>
        private void ResetFactorySettings(byte[] payload)
        {
            Erase(RS232ConfigAddress, ConfigAreaSize);
            _writing = false;
        }
    }
}
