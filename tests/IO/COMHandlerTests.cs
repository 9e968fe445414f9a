/*
 * Drives COMHandler against a simulated board on a pseudo serial port. Each test starts
 * BoardProcess on Port, talks to it through a new COMHandler and disposes the board at the end.
 * The tests cover a chunked flash write read back in 32-byte rows, the hardware channel reply,
 * refused requests that come back as "Ack Error:n", and a port that never answers. The Board
 * collection keeps these tests from running in parallel with the others that share the board's
 * port path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using com.lanmeno.telvonia.IO.NETFramework.USBCom;
using comlanmenotelvonia.Tests.Board;
using Xunit;

namespace comlanmenotelvonia.Tests.IO
{
    [Collection("Board")]
    public class COMHandlerTests
    {
        private const string Port = "/tmp/ttyIOTest";
        private const uint ConfigAddress = 0x08100000;

        private static BoardProcess StartBoard()
        {
            // The board reports firmware "10:11:12:19" and config 1.
            // HwChannelDataCarriesFirmwareAndConfig expects these as the bytes 0x0A, 0x0B, 0x0C,
            // 0x13 and as ResConfig 1.
            return new BoardProcess(Port, "--fw", "10:11:12:19", "--config", "1");
        }

        [Fact]
        public void ImageWrittenInChunksReadsBackEqual()
        {
            // Each byte is i * 7 + 3 cut to 8 bits, so the pattern is neither all zeros nor all
            // 0xFF, and data shifted by one position would not match.
            var image = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7 + 3)).ToArray();
            using (StartBoard())
            {
                var com = new COMHandler { PortName = Port };
                // The first chunk carries INIT, and every later chunk carries OVERWRITE. LAST is
                // OR'ed into the chunk that reaches the end. For 1000 bytes, offsets 0, 256 and
                // 512 send 256 bytes each, and offset 768 sends 232 bytes with OVERWRITE | LAST.
                var operation = (byte)OperationType.INIT;
                for (var offset = 0; offset < image.Length; offset += 256)
                {
                    // Data is always a full 256-byte buffer; UiDataSize says how many of its bytes
                    // count, and the 0xFF check below shows that the zero tail of the last buffer
                    // is not stored.
                    var chunk = new byte[256];
                    var size = Math.Min(256, image.Length - offset);
                    Array.Copy(image, offset, chunk, 0, size);
                    if (offset + size == image.Length)
                    {
                        operation |= (byte)OperationType.LAST;
                    }

                    com.SetChannelData(new ChannelFlashData
                    {
                        COperation = operation,
                        UcChannel = (byte)ChannelNumber.CHANNEL_CONFIG_FW,
                        UiAddress = ConfigAddress + (uint)offset,
                        Data = chunk,
                        UiDataSize = (uint)size
                    });
                    operation = (byte)OperationType.OVERWRITE;
                }

                // 32 rows of 32 bytes cover 1024 bytes, which is 24 more than the image, so the
                // unwritten tail is read as well.
                var read = new byte[1024];
                var data = new GetData { UiAddress = ConfigAddress };
                for (var row = 0; row < 32; row++)
                {
                    Assert.True(com.GetChannelData(data, out var error), error);
                    // Each row starts with a 0 byte and the address it was read from, in
                    // BitConverter byte order, followed by 32 data bytes from offset 5.
                    Assert.Equal(new byte[] { 0 }.Concat(BitConverter.GetBytes(data.UiAddress)), data.PucDataRow.Take(5));
                    Array.Copy(data.PucDataRow, 5, read, row * 32, 32);
                    data.UiAddress += 32;
                }

                Assert.Equal(image, read.Take(1000));
                // Never written: erased flash.
                Assert.All(read.Skip(1000), b => Assert.Equal(0xFF, b));
            }
        }

        [Fact]
        public void HwChannelDataCarriesFirmwareAndConfig()
        {
            using (StartBoard())
            {
                var hw = new COMHandler { PortName = Port }.GetHwChannelData();

                // The four parts of "10:11:12:19", one byte each, with the first part as the
                // highest byte.
                Assert.Equal(0x0A0B0C13U, hw.FwVersion);
                Assert.Equal(1, hw.ResConfig);
            }
        }

        [Fact]
        public void RefusedReadGivesAckError()
        {
            using (StartBoard())
            {
                // The board refuses channel 5 with ack code 1, which GetChannelData reports
                // through error.
                var data = new GetData { UcChannelNmb = 5, UiAddress = ConfigAddress };

                Assert.False(new COMHandler { PortName = Port }.GetChannelData(data, out var error));
                Assert.Equal("Ack Error:1", error);
            }
        }

        [Fact]
        public void RefusedChunkThrowsAckError()
        {
            using (StartBoard())
            {
                var chunk = new ChannelFlashData
                {
                    COperation = (byte)OperationType.OVERWRITE,
                    UiAddress = ConfigAddress,
                    Data = new byte[16],
                    UiDataSize = 16
                };

                // A refused chunk makes SetChannelData throw, while a refused read makes
                // GetChannelData return false.
                var e = Assert.Throws<Exception>(() => new COMHandler { PortName = Port }.SetChannelData(chunk));
                Assert.Equal("Ack Error:3", e.Message);
            }
        }

        [Fact]
        public void SilentPortGivesAnErrorWithinSeconds()
        {
            const string port = "/tmp/ttyIOSilent";
            File.Delete(port);
            // socat links two raw pseudo terminals and nothing answers on the peer, so the handler
            // has to give up on its own.
            using (var socat = Process.Start("socat", $"pty,raw,echo=0,link={port} pty,raw,echo=0,link={port}.peer"))
            {
                // socat creates the link some time after it starts, so the test waits for it
                // before opening the port.
                while (!File.Exists(port))
                {
                    Thread.Sleep(50);
                }

                var watch = Stopwatch.StartNew();
                var ok = new COMHandler { PortName = port }.GetChannelData(new GetData { UiAddress = ConfigAddress }, out var error);
                // Stopped before the asserts, because disposing the Process object would not end
                // socat.
                BoardProcess.Terminate(socat);

                Assert.False(ok);
                Assert.NotEmpty(error);
                // The test allows up to 10 seconds for the handler to time out.
                Assert.InRange(watch.Elapsed.TotalSeconds, 0, 10);
            }
        }
    }
}
