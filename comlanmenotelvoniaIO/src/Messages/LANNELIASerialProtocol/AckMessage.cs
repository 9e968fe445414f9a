/*
 * Two-byte acknowledgement frame: a start byte followed by an error-acknowledge code. It can be
 * built from its two values, from a stream or from a byte array. The stream and array constructors
 * chain down to the private BinaryReader constructor, which reads the two bytes in order.
 * Serialize writes them back in the same order, and GetBytes runs Serialize on a fresh memory
 * stream.
 */
using System;
using System.IO;
using System.Linq;

namespace com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol
{
    public class AckMessage
    {
        public const byte SOM = 0xAA;
        public const byte SOA = 0x55;
        public const int Size = 2;

        public byte Soa { get; }
        public byte ErrorAcknowledge { get; }

        /// <summary>
        /// Ctor
        /// </summary>
        public AckMessage(byte soa, byte errorAcknowledge)
        {
            Soa = soa;
            ErrorAcknowledge = errorAcknowledge;
        }

        /// <summary>
        /// Arguments are evaluated left to right, so the first byte read becomes Soa and the second
        /// becomes ErrorAcknowledge. Input shorter than two bytes throws EndOfStreamException.
        /// </summary>
        private AckMessage(BinaryReader r) : this(r.ReadByte(), r.ReadByte())
        {
        }

        /// <summary>
        /// Ctor (De-Serialization)
        /// </summary>
        public AckMessage(Stream s) : this(new BinaryReader(s ?? throw new ArgumentNullException(nameof(s))))
        {
        }

        /// <summary>
        /// Ctor (De-Serialization)
        /// </summary>
        public AckMessage(byte[] bytes) : this(new MemoryStream(bytes ?? throw new ArgumentNullException(nameof(bytes))))
        {
        }

        /// <summary>
        /// Serialization of the message.
        /// </summary>
        public void Serialize(Stream s)
        {
            if (s == null)
            {
                throw new ArgumentNullException(nameof(s));
            }

            var w = new BinaryWriter(s);

            w.Write(Soa);
            w.Write(ErrorAcknowledge);

            w.Flush();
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
