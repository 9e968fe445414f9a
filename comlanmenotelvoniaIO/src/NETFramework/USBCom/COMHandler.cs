using System;
using System.IO;
using System.Linq;
using ChannelCommands;
using com.lanmeno.telvonia.IO.Interfaces.SerialPort;
using com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol;

namespace com.lanmeno.telvonia.IO.NETFramework.USBCom
{
    /// <summary>
    /// Request and reply exchange with a board over a serial port: requests go out as RawMessage
    /// frames; a reply is either a RawMessage frame (first byte 0xAA) or an AckMessage (first byte
    /// 0x55).
    /// </summary>
    public class COMHandler
    {
        private const int HeaderSize = 8;

        private readonly ISerialDevice _serialDevice = new SerialDevice();
        private bool _isOpen;

        public string PortName { get; set; }

        public void OpenPort()
        {
            _serialDevice.PortName = PortName;
            _serialDevice.Open();
            _isOpen = true;
        }

        public void ClosePort()
        {
            _serialDevice.Close();
            _isOpen = false;
        }

        public void WriteMessage(byte type, byte[] payload)
        {
            _serialDevice.Write(new RawMessage(type, payload).GetBytes());
        }

        /// <summary>
        /// Returns the payload of the reply frame; an acknowledgement in its place throws
        /// Exception("Ack Error:&lt;code&gt;").
        /// </summary>
        public byte[] ReadMessage(byte expectedType)
        {
            var first = ReadBytes(1);
            if (first[0] == AckMessage.SOA)
            {
                var ack = new AckMessage(first.Concat(ReadBytes(1)).ToArray());
                throw new Exception($"Ack Error:{ack.ErrorAcknowledge}");
            }

            var header = first.Concat(ReadBytes(HeaderSize - 1)).ToArray();
            // The data length is the last header field, little-endian.
            var dataLength = BitConverter.ToUInt16(header, HeaderSize - 2);
            var message = new RawMessage(header.Concat(ReadBytes(dataLength)).ToArray());
            if (message.CommandId != expectedType)
            {
                throw new Exception($"Unexpected reply 0x{message.CommandId:X2} instead of 0x{expectedType:X2}.");
            }

            return message.Payload;
        }

        /// <summary>
        /// Returns the acknowledgement code; zero means accepted.
        /// </summary>
        public byte ReadAck()
        {
            var ack = new AckMessage(ReadBytes(AckMessage.Size));
            if (ack.Soa != AckMessage.SOA)
            {
                throw new SerializationException("Illegal acknowledge value.");
            }

            return ack.ErrorAcknowledge;
        }

        /// <summary>
        /// Reads the 32-byte row at data.UiAddress into data.PucDataRow; on failure returns false
        /// with the error text, e.g. "Ack Error:27" when the board refuses the read.
        /// </summary>
        public bool GetChannelData(GetData data, out string error)
        {
            var opened = false;
            try
            {
                opened = OpenIfClosed();

                WriteMessage((byte)MessageType.GetChannelData, ToBytes(w =>
                {
                    w.Write(data.UcChannelNmb);
                    w.Write(data.UiAddress);
                }));
                data.PucDataRow = ReadMessage((byte)MessageType.GetChannelData);

                error = null;
                return true;
            }
            catch (Exception e)
            {
                error = e.Message;
                return false;
            }
            finally
            {
                if (opened)
                {
                    ClosePort();
                }
            }
        }

        /// <summary>
        /// Writes one flash chunk; a refused chunk throws Exception("Ack Error:&lt;code&gt;").
        /// </summary>
        public void SetChannelData(ChannelFlashData data)
        {
            var opened = OpenIfClosed();
            try
            {
                WriteMessage((byte)MessageType.SetChannelData, ToBytes(w =>
                {
                    w.Write(data.COperation);
                    w.Write(data.UcChannel);
                    w.Write(data.UiAddress);
                    w.Write(data.UiDataSize);
                    w.Write(data.Data, 0, (int)data.UiDataSize);
                }));

                var code = ReadAck();
                if (code != (byte)EnumErrorAcknowledge.OK)
                {
                    throw new Exception($"Ack Error:{code}");
                }
            }
            finally
            {
                if (opened)
                {
                    ClosePort();
                }
            }
        }

        public HwChannelData GetHwChannelData()
        {
            var opened = OpenIfClosed();
            try
            {
                WriteMessage((byte)MessageType.GetHwChannelData, new byte[0]);
                return new HwChannelData(ReadMessage((byte)MessageType.GetHwChannelData));
            }
            finally
            {
                if (opened)
                {
                    ClosePort();
                }
            }
        }

        /// <summary>
        /// Returns true when the port was opened here and must be closed again by the caller.
        /// </summary>
        private bool OpenIfClosed()
        {
            if (_isOpen)
            {
                return false;
            }

            OpenPort();
            return true;
        }

        /// <summary>
        /// Reads exactly count bytes; a port that stays silent ends in the device's TimeoutException.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                read += _serialDevice.Read(buffer, read, count - read);
            }

            return buffer;
        }

        /// <summary>
        /// Payload fields are little-endian, as BinaryWriter writes them.
        /// </summary>
        private static byte[] ToBytes(Action<BinaryWriter> write)
        {
            using (var s = new MemoryStream())
            {
                write(new BinaryWriter(s));
                return s.ToArray();
            }
        }
    }
}
