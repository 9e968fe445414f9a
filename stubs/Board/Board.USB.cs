// USB filter commands of the stand-in board (see Board.cs): the password, the system log and the
// erasing of the board's data.
using System.Linq;
using ChannelCommands;
using com.lanmeno.telvonia.ConfigModels.USBFilter;
using com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol;

namespace com.lanmeno.telvonia.Stubs
{
    /// <summary>
    /// The USB filter's commands, present when option --board is "usb". A new board has no
    /// password; channel reads are refused with PasswordRequired until a PASS_REQ READ_WRITE gives
    /// the password.
    /// </summary>
    public partial class Board
    {
        private const uint USBConfigAddress = 0x08100000;

        /// <summary>
        /// The password bytes as the program sends them; null until one is set.
        /// </summary>
        private byte[] _password;
        private bool _authorised;

        partial void AddUSBHandlers()
        {
            if (Option("board", "") != "usb")
            {
                return;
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
            _handlers[(byte)DPP_MSG_TYPE.SYS_LOG_REQ] = payload =>
                GetSystemLog(payload, (byte)DPP_MSG_TYPE.SYS_LOG_INFORM_RSP, (byte)DPP_MSG_TYPE.SYS_LOG_RSP);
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
        /// Erases the USB configuration and the logs and ends any write sequence; the password
        /// stays. The command gets no reply: the program sends it and closes the port.
        /// </summary>
        private void CleanUsbData(byte[] payload)
        {
            Erase(USBConfigAddress, ConfigAreaSize);
            _writing = false;
            foreach (var log in _systemLog)
            {
                log.LogEvents.Clear();
            }
        }
    }
}
