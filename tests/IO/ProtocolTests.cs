/*
 * Checks the byte layouts of the serial protocol messages without a device. A RawMessage frame is
 * 0xAA, the command id, four zero bytes and a little-endian 16-bit payload length, followed by the
 * payload. Each test writes with GetBytes and reads back through the byte-array constructor. The
 * last tests pin down which exception each bad frame or null argument raises.
 */
using System;
using System.IO;
using System.Linq;
using com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol;
using Xunit;

namespace comlanmenotelvonia.Tests.IO
{
    public class ProtocolTests
    {
        [Fact]
        public void RawMessageSerializesHeaderThenPayloadAndReadsBack()
        {
            var bytes = new RawMessage(0x12, new byte[] { 1, 2, 3 }).GetBytes();

            // 11 bytes in total: an 8-byte header with the length 3 at positions 6 and 7, then the
            // payload.
            Assert.Equal(new byte[] { 0xAA, 0x12, 0, 0, 0, 0, 3, 0, 1, 2, 3 }, bytes);

            var read = new RawMessage(bytes);
            Assert.Equal(0x12, read.CommandId);
            Assert.Equal(new byte[] { 1, 2, 3 }, read.Payload);
        }

        [Fact]
        public void RawMessageWithNullPayloadIsAnEmptyFrame()
        {
            var bytes = new RawMessage(0x05).GetBytes();

            // A null payload is written with length 0 and reads back as an empty array, not as
            // null.
            Assert.Equal(new byte[] { 0xAA, 0x05, 0, 0, 0, 0, 0, 0 }, bytes);
            Assert.Empty(new RawMessage(bytes).Payload);
        }

        [Fact]
        public void RawMessageLengthIsLittleEndian()
        {
            var bytes = new RawMessage(0x01, new byte[1024]).GetBytes();

            // 1024 is 0x0400, so the low byte 0x00 comes first and 0x04 second.
            Assert.Equal(0x00, bytes[6]);
            Assert.Equal(0x04, bytes[7]);
            Assert.Equal(1024, new RawMessage(bytes).Payload.Length);
        }

        [Fact]
        public void MalformedFramesAreRejected()
        {
            // 0x55 is the AckMessage.SOA byte rather than the frame start 0xAA, so the frame is
            // refused.
            Assert.Throws<SerializationException>(() => new RawMessage(new byte[] { 0x55, 0x01, 0, 0, 0, 0, 0, 0 }));
            // 1025 bytes announced in the header.
            Assert.Throws<SerializationException>(() => new RawMessage(new byte[] { 0xAA, 0x01, 0, 0, 0, 0, 0x01, 0x04 }));
            // 3 payload bytes announced, 1 sent.
            Assert.Throws<EndOfStreamException>(() => new RawMessage(new byte[] { 0xAA, 0x01, 0, 0, 0, 0, 3, 0, 7 }));
            // The 1024-byte limit also applies when writing, but there it raises ArgumentException
            // instead of SerializationException.
            Assert.Throws<ArgumentException>(() => new RawMessage(0x01, new byte[1025]));
        }

        [Fact]
        public void AckMessageRoundTrip()
        {
            var bytes = new AckMessage(AckMessage.SOA, (byte)EnumErrorAcknowledge.PasswordRequired).GetBytes();

            // An ack is two bytes: SOA, then the error code, where PasswordRequired is 27 (0x1B).
            Assert.Equal(new byte[] { 0x55, 0x1B }, bytes);

            var read = new AckMessage(bytes);
            Assert.Equal(AckMessage.SOA, read.Soa);
            Assert.Equal(27, read.ErrorAcknowledge);
        }

        [Fact]
        public void HwChannelDataRoundTrip()
        {
            var signature = Enumerable.Range(1, 12).Select(i => (byte)i).ToArray();
            var bytes = new HwChannelData(2, 3, 1, 0x0A0B0C13, signature, 0).GetBytes();

            // The firmware version starts at offset 3, after three one-byte fields, and is stored
            // little-endian.
            Assert.Equal(HwChannelData.SizeOf, bytes.Length);
            Assert.Equal(new byte[] { 0x13, 0x0C, 0x0B, 0x0A }, bytes.Skip(3).Take(4).ToArray());

            var read = new HwChannelData(bytes);
            Assert.Equal(2, read.IChannelNum);
            Assert.Equal(3, read.HwStatus);
            Assert.Equal(1, read.ResConfig);
            Assert.Equal(0x0A0B0C13u, read.FwVersion);
            Assert.Equal(signature, read.FwSignature);
        }

        [Fact]
        public void ShortHwChannelDataStreamFails()
        {
            // The signature is cut short, so the stream ends before the error byte.
            Assert.Throws<EndOfStreamException>(() => new HwChannelData(new byte[10]));
        }

        [Fact]
        public void NullArgumentsAreRejected()
        {
            Assert.Throws<ArgumentNullException>(() => new RawMessage((byte[])null));
            Assert.Throws<ArgumentNullException>(() => new RawMessage((Stream)null));
            Assert.Throws<ArgumentNullException>(() => new RawMessage(1).Serialize(null));
            Assert.Throws<ArgumentNullException>(() => new AckMessage((byte[])null));
            Assert.Throws<ArgumentNullException>(() => new AckMessage(1, 0).Serialize(null));
            Assert.Throws<ArgumentNullException>(() => new HwChannelData((byte[])null));
            // A null signature is refused when the message is built, not only when it is written.
            Assert.Throws<ArgumentNullException>(() => new HwChannelData(0, 0, 0, 0, null, 0));
        }
    }
}
