// Stand-in for the board device: a program on the device side of a pty pair that answers the
// frames COMHandler sends, with the board's state (firmware version, hardware config, flash).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ChannelCommands;
using com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol;

namespace com.lanmeno.telvonia.Stubs
{
    /// <summary>
    /// Stand-in for the board device. Arguments: the device side of the pty pair, then options
    /// as "--name value" pairs: --fw 10:11:12:19 (firmware version, most significant byte first)
    /// and --config N (HwChannelData.ResConfig, the device type). Other parts of this class add
    /// their commands to _handlers in AddRS232Handlers and AddUSBHandlers and read their own
    /// options with Option.
    /// </summary>
    public partial class Board
    {
        private const int HeaderSize = 8;
        private const int RowSize = 32;
        private const int MaxChunkSize = 256;
        /// <summary>
        /// An INIT chunk erases this many bytes from its address: a whole configuration image.
        /// </summary>
        private const int ConfigAreaSize = 1024;
        private const uint FlashStart = 0x08000000;
        private const int FlashSize = 0x200000;
        private const byte ConfigChannel = 0;

        private readonly Dictionary<string, string> _options = new Dictionary<string, string>();
        private readonly Dictionary<byte, Action<byte[]>> _handlers = new Dictionary<byte, Action<byte[]>>();
        private readonly byte[] _flash = Enumerable.Repeat((byte)0xFF, FlashSize).ToArray();
        /// <summary>
        /// One stream for each direction: a single read-write FileStream under Mono sends its
        /// read buffer out again with the next write.
        /// </summary>
        private readonly FileStream _input;
        private readonly FileStream _output;
        private readonly byte _resConfig;
        private readonly uint _fwVersion;
        private bool _writing;

        public static void Main(string[] args)
        {
            new Board(args).Run();
        }

        public Board(string[] args)
        {
            for (var i = 1; i + 1 < args.Length; i += 2)
            {
                _options[args[i].TrimStart('-')] = args[i + 1];
            }

            _fwVersion = Option("fw", "1:0:0:0").Split(':').Aggregate(0U, (v, b) => v << 8 | byte.Parse(b));
            _resConfig = byte.Parse(Option("config", "0"));
            _input = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _output = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite);

            _handlers[(byte)MessageType.GetHwChannelData] = GetHwChannelData;
            _handlers[(byte)MessageType.GetChannelData] = GetChannelData;
            _handlers[(byte)MessageType.SetChannelData] = SetChannelData;
            LoadSystemLog();
            AddRS232Handlers();
            AddUSBHandlers();
        }

        /// <summary>
        /// Board.RS232.cs and Board.USB.cs put their commands into _handlers here; a handler may
        /// also wrap one already there (e.g. refuse channel reads until a password is given).
        /// </summary>
        partial void AddRS232Handlers();

        partial void AddUSBHandlers();

        /// <summary>
        /// Answers one frame after the other until the pty pair goes away; an unknown command is
        /// refused with IllegalCode.
        /// </summary>
        private void Run()
        {
            Console.WriteLine($"Board ready on {_input.Name}");
            while (true)
            {
                var first = ReadBytes(1);
                if (first[0] != AckMessage.SOM)
                {
                    continue;
                }

                var header = first.Concat(ReadBytes(HeaderSize - 1)).ToArray();
                var frame = header.Concat(ReadBytes(BitConverter.ToUInt16(header, HeaderSize - 2))).ToArray();
                RawMessage message;
                try
                {
                    message = new RawMessage(frame);
                }
                catch (SerializationException)
                {
                    Ack(EnumErrorAcknowledge.LengthError);
                    continue;
                }

                if (_handlers.TryGetValue(message.CommandId, out var handle))
                {
                    handle(message.Payload);
                }
                else
                {
                    Ack(EnumErrorAcknowledge.IllegalCode);
                }
            }
        }

        private void GetHwChannelData(byte[] payload)
        {
            var hw = new HwChannelData(ConfigChannel, 0, _resConfig, _fwVersion, new byte[12], 0);
            Reply((byte)MessageType.GetHwChannelData, hw.GetBytes());
        }

        /// <summary>
        /// Request: channel, little-endian address. Reply: the request's 5 bytes, then the 32 flash
        /// bytes at that address.
        /// </summary>
        private void GetChannelData(byte[] payload)
        {
            if (payload.Length != 5)
            {
                Ack(EnumErrorAcknowledge.LengthError);
                return;
            }

            var address = BitConverter.ToUInt32(payload, 1);
            if (payload[0] != ConfigChannel || !InFlash(address, RowSize))
            {
                Ack(EnumErrorAcknowledge.IllegalCode);
                return;
            }

            var row = new byte[RowSize];
            Array.Copy(_flash, address - FlashStart, row, 0, RowSize);
            Reply((byte)MessageType.GetChannelData, payload.Concat(row).ToArray());
        }

        /// <summary>
        /// Request: operation, channel, little-endian address and size, then size data bytes.
        /// INIT erases the configuration area and starts a write sequence, LAST ends it; a chunk
        /// outside a sequence is refused with FlashWriteError.
        /// </summary>
        private void SetChannelData(byte[] payload)
        {
            var size = payload.Length >= 10 ? BitConverter.ToUInt32(payload, 6) : 0;
            if (payload.Length < 10 || size > MaxChunkSize || payload.Length != 10 + size)
            {
                Ack(EnumErrorAcknowledge.LengthError);
                return;
            }

            var operation = payload[0];
            var address = BitConverter.ToUInt32(payload, 2);
            if (payload[1] != ConfigChannel || !InFlash(address, ConfigAreaSize))
            {
                Ack(EnumErrorAcknowledge.IllegalCode);
                return;
            }

            if ((operation & 0x01) != 0)
            {
                Erase(address, ConfigAreaSize);
                _writing = true;
            }

            if (!_writing)
            {
                Ack(EnumErrorAcknowledge.FlashWriteError);
                return;
            }

            Array.Copy(payload, 10, _flash, address - FlashStart, size);
            if ((operation & 0x04) != 0)
            {
                _writing = false;
            }

            Ack(EnumErrorAcknowledge.OK);
        }

        private string Option(string name, string fallback)
        {
            return _options.TryGetValue(name, out var value) ? value : fallback;
        }

        private static bool InFlash(uint address, int count)
        {
            return address >= FlashStart && address - FlashStart + count <= FlashSize;
        }

        private void Erase(uint address, int count)
        {
            for (var i = 0; i < count; i++)
            {
                _flash[address - FlashStart + i] = 0xFF;
            }
        }

        private void Reply(byte type, byte[] payload)
        {
            var bytes = new RawMessage(type, payload).GetBytes();
            _output.Write(bytes, 0, bytes.Length);
            _output.Flush();
        }

        private void Ack(EnumErrorAcknowledge code)
        {
            var bytes = new AckMessage(AckMessage.SOA, (byte)code).GetBytes();
            _output.Write(bytes, 0, bytes.Length);
            _output.Flush();
        }

        /// <summary>
        /// Blocks until count bytes have come; the program ends when the pty pair is gone.
        /// </summary>
        private byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = _input.Read(buffer, read, count - read);
                if (n == 0)
                {
                    Environment.Exit(0);
                }

                read += n;
            }

            return buffer;
        }
    }
}
