/*
 * Checks that FormConfigBase works against a simulated board: one test reads the firmware version
 * and device type, the other writes a config image and reads it back through COMHandler. Each test
 * starts a BoardProcess on a fixed port and disposes it when done.
 */
using System;
using System.Linq;
using com.lanmeno.telvonia.IO.NETFramework.USBCom;
using comlanmenotelvonia.Tests.Board;
using Views.WinForms;
using Xunit;

namespace comlanmenotelvonia.Tests.WinForms
{
    /// <summary>
    /// Tests in the same xUnit collection run one at a time, so they never share the board port at
    /// once.
    /// </summary>
    [Collection("Board")]
    public class FormConfigBaseTests
    {
        private const string Port = "/tmp/ttyWinFormsTest";
        private const uint ConfigAddress = 0x08100000;

        [Fact]
        public void GetFwReadsVersionMostSignificantFirstAndDeviceType()
        {
            using (new BoardProcess(Port, "--fw", "10:11:12:19", "--config", "1"))
            {
                using (var view = new FormConfigBase())
                {
                    Assert.Equal(("10:11:12:19", 1), view.GetFw(Port));
                }
            }
        }

        [Fact]
        public void SaveConfigToDeviceWritesImageInChunksThatReadBackEqual()
        {
            // The byte cast wraps values, so i = 40 gives 283, stored as 27.
            var image = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7 + 3)).ToArray();
            using (new BoardProcess(Port))
            {
                using (var view = new FormConfigBase())
                {
                    view.SaveConfigToDevice(Port, ConfigAddress, image);
                }

                var com = new COMHandler { PortName = Port };
                var read = new byte[1024];
                var data = new GetData { UiAddress = ConfigAddress };
                // Thirty-two rows of 32 bytes read 1024 bytes, which covers the 1000-byte image.
                for (var row = 0; row < 32; row++)
                {
                    Assert.True(com.GetChannelData(data, out var error), error);
                    // Each row's payload is taken from offset 5 of PucDataRow.
                    Array.Copy(data.PucDataRow, 5, read, row * 32, 32);
                    data.UiAddress += 32;
                }

                Assert.Equal(image, read.Take(image.Length));
            }
        }
    }
}
