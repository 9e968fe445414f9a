// USB filter commands of the stand-in board (see Board.cs): the password, the system log and the
// erasing of the board's data.
using System;
using System.IO;
using System.Linq;
using ChannelCommands;
using com.lanmeno.telvonia.ConfigModels.USBFilter;
using com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol;

namespace com.lanmeno.telvonia.Stubs
{
    /// <summary>
    /// The USB filter's commands, present when option --board is "usb". A new board has no
    /// password; channel reads are refused with PasswordRequired until a PASS_REQ READ_WRITE gives
    /// the password. Option --log names the logged events, in the file format of Board.RS232.cs
    /// ("type,unix-seconds,event-id" lines).
    /// </summary>
    public partial class Board
    {
        private const uint USBConfigAddress = 0x08100000;

        /// <summary>
        /// The password bytes as the program sends them; null until one is set.
        /// </summary>
        private byte[] _password;
        private bool _authorised;

        /// <summary>
        /// All logged events, one SystemLogData per log type, indexed by the type.
        /// </summary>
        private SystemLogData[] _usbLog;

        partial void AddUSBHandlers()
        {
            if (Option("board", "") != "usb")
            {
                return;
            }

            _usbLog = new[] { new SystemLogData { LogType = 0 }, new SystemLogData { LogType = 1 } };
            var path = Option("log", null);
            var lines = path == null ? new string[0] : File.ReadAllLines(path);
            foreach (var line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                var fields = line.Split(',');
                _usbLog[byte.Parse(fields[0])].LogEvents.Add(new SystemLogEvent
                {
                    EventDateTime = new DateTime(1970, 1, 1).AddSeconds(uint.Parse(fields[1])),
                    EventId = byte.Parse(fields[2])
                });
            }

            var read = _handlers[(byte)MessageType.GetChannelData];
            _handlers[(byte)MessageType.GetChannelData] = payload =>
            {
                if (_authorised)
                {
                    read(payload);
                }
                else
                {
                    Ack(EnumErrorAcknowledge.PasswordRequired);
                }
            };
            _handlers[(byte)DPP_MSG_TYPE.PASS_REQ] = PasswordRequest;
            _handlers[(byte)DPP_MSG_TYPE.SYS_LOG_REQ] = GetUsbSystemLog;
            _handlers[(byte)DPP_MSG_TYPE.SYS_LOG_CLEAN] = CleanUsbData;
        }

        /// <summary>
        /// READ_WRITE checks the password: PasswordChangeRequired while none is set, OK (and
        /// authorised) when it matches, PasswordRequired (and not authorised) when it does not.
        /// WRITE sets the password on a board that has none or is authorised, otherwise it is
        /// refused with PasswordRequired; it leaves the authorisation as it was.
        /// </summary>
        private void PasswordRequest(byte[] payload)
        {
            if (payload.Length < 1)
            {
                Ack(EnumErrorAcknowledge.LengthError);
                return;
            }

            var request = new AuthReqData();
            request.FromByteArray(payload);
            switch ((AuthType)request.Req)
            {
                case AuthType.READ_WRITE:
                    if (_password == null)
                    {
                        Ack(EnumErrorAcknowledge.PasswordChangeRequired);
                        return;
                    }

                    _authorised = _password.SequenceEqual(request.Password);
                    Ack(_authorised ? EnumErrorAcknowledge.OK : EnumErrorAcknowledge.PasswordRequired);
                    return;
                case AuthType.WRITE:
                    if (_password != null && !_authorised)
                    {
                        Ack(EnumErrorAcknowledge.PasswordRequired);
                        return;
                    }

                    _password = request.Password;
                    Ack(EnumErrorAcknowledge.OK);
                    return;
                default:
                    Ack(EnumErrorAcknowledge.IllegalCode);
                    return;
            }
        }

        /// <summary>
        /// A SystemLogReq with NumberOfLogs 0 is answered with the counts (SYS_LOG_INFORM_RSP), any
        /// other with one SystemLogData (SYS_LOG_RSP) holding the events from StartedLogNumber on,
        /// at most NumberOfLogs and at most 6. An unknown log type is refused with IllegalCode.
        /// </summary>
        private void GetUsbSystemLog(byte[] payload)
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
                    NumberOfCriticalLogs = (ushort)_usbLog[0].LogEvents.Count,
                    NumberOfNonCriticalLogs = (ushort)_usbLog[1].LogEvents.Count
                };
                Reply((byte)DPP_MSG_TYPE.SYS_LOG_INFORM_RSP, inform.ToByteArray());
                return;
            }

            if (request.LogType >= _usbLog.Length)
            {
                Ack(EnumErrorAcknowledge.IllegalCode);
                return;
            }

            var page = new SystemLogData
            {
                LogType = request.LogType,
                LogEvents = _usbLog[request.LogType].LogEvents
                    .Skip(request.StartedLogNumber - 1)
                    .Take(Math.Min((int)request.NumberOfLogs, SystemLogData.MaxEvents))
                    .ToList()
            };
            Reply((byte)DPP_MSG_TYPE.SYS_LOG_RSP, page.ToByteArray());
        }

        /// <summary>
        /// Erases the USB configuration and the logs and ends any write sequence; the password
        /// stays. The command gets no reply: the program sends it and closes the port.
        /// </summary>
        private void CleanUsbData(byte[] payload)
        {
            Erase(USBConfigAddress, ConfigAreaSize);
            _writing = false;
            foreach (var log in _usbLog)
            {
                log.LogEvents.Clear();
            }
        }
    }
}
