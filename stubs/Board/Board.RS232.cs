// RS-232 filter commands of the stand-in board (see Board.cs): the system log and the reset to
// factory defaults.
using ChannelCommands;

namespace com.lanmeno.telvonia.Stubs
{
    /// <summary>
    /// The RS-232 filter's log and reset commands.
    /// </summary>
    public partial class Board
    {
        private const uint RS232ConfigAddress = 0x08008000;

        partial void AddRS232Handlers()
        {
            _handlers[(byte)MessageType.SystemLogReq] = payload =>
                GetSystemLog(payload, (byte)MessageType.SystemLogInform, (byte)MessageType.SystemLogData);
            _handlers[(byte)MessageType.ResetFactorySettings] = ResetFactorySettings;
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
