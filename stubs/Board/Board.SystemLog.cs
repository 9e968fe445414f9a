// System log of the stand-in board (see Board.cs), answered by the RS-232 and USB filter commands.
using System;
using System.IO;
using System.Linq;
using com.lanmeno.telvonia.ConfigModels;
using com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol;

namespace com.lanmeno.telvonia.Stubs
{
    /// <summary>
    /// Option --log names a text file of the logged events, one "type,unix-seconds,event-id" line
    /// each (type 0 critical, 1 info; numbers in decimal; empty lines and lines starting with #
    /// are skipped); without it the log is empty. The events of a type are numbered from 1 in the
    /// order of the file.
    /// </summary>
    public partial class Board
    {
        /// <summary>
        /// All logged events, one SystemLogData per log type, indexed by the type.
        /// </summary>
        private readonly SystemLogData[] _systemLog = { new SystemLogData { LogType = 0 }, new SystemLogData { LogType = 1 } };

        private void LoadSystemLog()
        {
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
        }

        /// <summary>
        /// A SystemLogReq with NumberOfLogs 0 is answered with the counts (a SystemLogInform of
        /// informType), any other with one SystemLogData of dataType holding the events from
        /// StartedLogNumber on, at most NumberOfLogs and at most 6. An unknown log type is refused
        /// with IllegalCode.
        /// </summary>
        private void GetSystemLog(byte[] payload, byte informType, byte dataType)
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
                Reply(informType, inform.ToByteArray());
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
            Reply(dataType, page.ToByteArray());
        }
    }
}
