/*
 * Whole protocol frame: a MsgHeader followed by up to 1024 payload bytes, with the header's data
 * length always equal to the payload size. Building from a command id sizes the header from the
 * payload. Parsing reads the header first, then exactly that many payload bytes from the same
 * stream. Serialize and GetBytes emit the header and then the payload, so a 3-byte payload gives
 * an 11-byte frame.
 */
using System;
using System.IO;

namespace com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol
{
    public class RawMessage
    {
        private const int MaxPayloadLength = 1024;

        private readonly MsgHeader _header;

        public byte CommandId => _header.CommandId;
        public byte[] Payload { get; }

        /// <summary>
        /// Ctor (Serialization)
        /// </summary>
        public RawMessage(byte commandId, byte[] payload = null)
        {
            // A missing payload becomes empty, giving a frame that is only the 8-byte header with
            // a length of zero.
            if (payload == null)
            {
                payload = new byte[0];
            }

            // The limit keeps the length within the header's ushort field, so the cast below
            // cannot wrap.
            if (payload.Length > MaxPayloadLength)
            {
                throw new ArgumentException($"Length of {nameof(payload)} exceeds {MaxPayloadLength}.");
            }

            _header = new MsgHeader(commandId, (ushort)payload.Length);
            // The payload is copied, so later changes to the caller's array don't alter the
            // message.
            Payload = new byte[payload.Length];
            payload.CopyTo(Payload, 0);
        }

        /// <summary>
        /// Ctor (De-Serialization)
        /// </summary>
        public RawMessage(Stream s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            _header = new MsgHeader(s);
            // This check runs before allocation, so a corrupt header length cannot cause a large
            // buffer to be allocated.
            if (_header.DataLength > MaxPayloadLength)
            {
                throw new SerializationException($"Length of header data length exceeds {MaxPayloadLength}.");
            }

            Payload = new byte[_header.DataLength];
            // A stream may return fewer bytes per Read; one that ends early is a truncated frame.
            var read = 0;
            while (read < Payload.Length)
            {
                var count = s.Read(Payload, read, Payload.Length - read);
                if (count == 0)
                {
                    throw new EndOfStreamException("Frame payload is shorter than its header data length.");
                }

                read += count;
            }
        }

        /// <summary>
        /// Ctor (De-Serialization)
        /// </summary>
        public RawMessage(byte[] bytes)
            : this(new MemoryStream(bytes ?? throw new ArgumentNullException(nameof(bytes))))
        {
        }

        /// <summary>
        /// Serialization
        /// </summary>
        public void Serialize(Stream s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            _header.Serialize(s);
            s.Write(Payload, 0, Payload.Length);
            s.Flush();
        }

        public byte[] GetBytes()
        {
            using (var s = new MemoryStream())
            {
                Serialize(s);
                return s.ToArray();
            }
        }
    }
}
