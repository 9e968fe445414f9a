/*
 * Tests the RS-232 and USB filter presenters on mocked views: reading the system log into a table,
 * writing a configuration to the device and loading one back. Each test raises a view event and
 * then takes the object the presenter passed to the view from the mock's recorded invocations. For
 * device writes, the test serializes that object, checks its checksum word and reads it back.
 * Older and Newer are two fixed times used to check the sort order of the log rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using com.lanmeno.telvonia.ConfigModels;
using com.lanmeno.telvonia.Presenters.RS232FilterConfig;
using com.lanmeno.telvonia.Presenters.USBFilterConfig;
using com.lanmeno.telvonia.Views.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.RS232Filter;
using com.lanmeno.telvonia.Views.Interfaces.USBFilter;
using Moq;
using Xunit;
using Rs = com.lanmeno.telvonia.ConfigModels.RS232Filter;
using Usb = com.lanmeno.telvonia.ConfigModels.USBFilter;

namespace comlanmenotelvonia.Tests.Presenters
{
    public class RS232UsbFilterPresenterTests
    {
        static readonly DateTime Older = new DateTime(2024, 5, 1, 8, 0, 0);
        static readonly DateTime Newer = new DateTime(2024, 5, 2, 9, 30, 0);

        /// <summary>
        /// Yes/No dialogs always answer yes, so no confirmation stops a save or a load.
        /// </summary>
        static Mock<T> View<T>() where T : class, IConfigAppView
        {
            var view = new Mock<T>();
            view.SetupAllProperties();
            view.Setup(v => v.SerialPortNames).Returns(new string[0]);
            view.Setup(v => v.ShowYesNoDialog(It.IsAny<string>(), It.IsAny<string>())).Returns(true);
            return view;
        }

        static Mock<IRS232FilterConfigView> RsView()
        {
            // The view is loaded before it is returned, so tests can raise their events right
            // away.
            var view = View<IRS232FilterConfigView>();
            new RS232FilterConfigPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);
            return view;
        }

        /// <summary>
        /// The USB presenter attaches its handlers after an awaited web request, so this waits for
        /// its last subscription.
        /// </summary>
        static Mock<IUSBFilterConfigView> UsbView()
        {
            var view = View<IUSBFilterConfigView>();
            new USBFilterConfigPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);
            // Polls every 100 ms, at most 600 times (60 seconds), until the presenter has
            // subscribed to RFDEvent. ToArray copies the invocation list while the presenter's
            // thread may still be adding to it. If the wait runs out, the test continues anyway.
            for (int i = 0; i < 600 && !view.Invocations.ToArray().Any(c => c.Method.Name == "add_RFDEvent"); i++)
            {
                Thread.Sleep(100);
            }
            return view;
        }

        static T Argument<T>(Mock mock, string method)
        {
            // Returns the first argument of the most recent call to the named method or property
            // setter, such as "set_DataSourceLogs"; if there was no such call, Last throws
            // InvalidOperationException.
            return (T)mock.Invocations.ToArray().Last(c => c.Method.Name == method).Arguments[0];
        }

        static void AssertCrc(byte[] written)
        {
            // The first 16-bit word must be 1.
            Assert.Equal(1, BitConverter.ToUInt16(written, 0));
            var words = (byte[])written.Clone();
            // The checksum word at bytes 2 and 3 is zeroed before summing, so it does not count
            // itself.
            words[2] = words[3] = 0;
            ushort sum = 0;
            // All 16-bit words are summed, wrapping at 65536, and an odd last byte is left out.
            // The stored checksum must be the bitwise complement of the sum; for example, a sum of
            // 0x1234 needs 0xEDCB.
            for (int i = 0; i < words.Length / 2; i++)
            {
                sum += BitConverter.ToUInt16(words, 2 * i);
            }
            Assert.Equal((ushort)~sum, BitConverter.ToUInt16(written, 2));
        }

        [Theory]
        [InlineData(false, "Configuration updated", 0x0A)]
        [InlineData(true, "USB device blocked by a deny rule", 0x4A)]
        public void LogRowsAreNewestFirstWithUnknownIdsInHex(bool usb, string knownText, byte unknownId)
        {
            // Typed as the base Mock so that Argument can read the invocations of either view.
            Mock view;
            if (usb)
            {
                var usbView = UsbView();
                // LogType 0 holds the older event and LogType 1 the newer one, in that order, so
                // the newest-first order of the table comes from sorting, not from the reply
                // order.
                usbView.Setup(v => v.GetSystemLog()).Returns(new[]
                {
                    new Usb.SystemLogData { LogType = 0, LogEvents = { new SystemLogEvent { EventDateTime = Older, EventId = 0x05 } } },
                    new Usb.SystemLogData { LogType = 1, LogEvents = { new SystemLogEvent { EventDateTime = Newer, EventId = unknownId } } }
                });
                usbView.Raise(v => v.EventGetLogs += null, EventArgs.Empty);
                view = usbView;
            }
            else
            {
                var rsView = RsView();
                rsView.Setup(v => v.GetSystemLog()).Returns(new[]
                {
                    new Rs.SystemLogData { LogType = 0, LogEvents = { new SystemLogEvent { EventDateTime = Older, EventId = 0x02 } } },
                    new Rs.SystemLogData { LogType = 1, LogEvents = { new SystemLogEvent { EventDateTime = Newer, EventId = unknownId } } }
                });
                rsView.Raise(v => v.EventGetLogs += null, EventArgs.Empty);
                view = rsView;
            }

            var rows = Argument<DataTable>(view, "set_DataSourceLogs").Rows;
            Assert.Equal(2, rows.Count);
            // Each row holds the time, the type text and the event text; the unknown id shows as
            // "Unspecified" with two hex digits.
            Assert.Equal(new object[] { Newer, "Info", $"Unspecified (0x{unknownId:X2})" }, rows[0].ItemArray);
            Assert.Equal(new object[] { Older, "Critical", knownText }, rows[1].ItemArray);
        }

        [Fact]
        public void Rs232SaveToDeviceWritesSettingsRulesAndCrc()
        {
            var view = RsView();
            // The baud rate is set as text and must be written as the matching SettingsBaudRates
            // value.
            view.Object.CBR = "115200";
            view.Object.KeepAlive = 25;
            view.Object.RulesBlackList = new List<Rs.RS232FilterConfigRule> { new Rs.RS232FilterConfigRule { Name = "reset", Data = "AT+RST" } };
            view.Object.RulesWhiteList = new List<Rs.RS232FilterConfigRule>();

            view.Raise(v => v.SaveToDeviceEvent += null, EventArgs.Empty);

            // The configuration the presenter passed to WriteToDevice, serialized as it would be
            // written.
            var written = Argument<Rs.SCConfigAdv>(view, "WriteToDevice").ToByteArray();
            AssertCrc(written);
            var read = new Rs.SCConfigAdv();
            // FromByteArray gets a full 1024-byte block, made of the serialized bytes padded with
            // zeros.
            read.FromByteArray(written.Concat(Enumerable.Repeat((byte)0, 1024 - written.Length)).ToArray());
            Assert.Equal((ushort)Rs.SettingsBaudRates.Baud115200, read.CBR);
            Assert.Equal(25, read.KeepAlive);
            Assert.Equal(new[] { "reset:AT+RST" }, read.BlackList.Select(r => r.Name + ":" + r.Data));
            Assert.Empty(read.WhiteList);
        }

        [Fact]
        public void Rs232ErasedDeviceLoadsAsEmptyConfiguration()
        {
            var view = RsView();
            var erased = new Rs.SCConfigAdv();
            // All 0xFF, as flash reads where nothing was written.
            erased.FromByteArray(Enumerable.Repeat((byte)0xFF, 1024).ToArray());
            string error;
            // The out argument hands this configuration to the presenter as if it had been read
            // from the device.
            view.Setup(v => v.ReadDeviceData(out erased, out error)).Returns(true);

            view.Raise(v => v.LoadFromDeviceEvent += null, EventArgs.Empty);

            view.Verify(v => v.ShowInfoDialog("All Settings loaded successfully.", "Loading from device"));
            // The erased block loads as no baud rate, zero keepalive values and empty rule lists,
            // and it still counts as a successful load.
            Assert.Null(view.Object.CBR);
            Assert.Equal(0, view.Object.KeepAlive);
            Assert.Equal(0, view.Object.KeepAliveOut);
            Assert.Empty(view.Object.RulesBlackList);
            Assert.Empty(view.Object.RulesWhiteList);
        }

        [Fact]
        public void UsbRulesWrittenToSlotsReadBackTheSame()
        {
            var view = UsbView();
            // The deny rule sets VID, PID and serial number, and the allow rule sets class,
            // subclass, protocol and BCD, so together the two rules exercise every field.
            var deny = new Usb.USBFilterConfigItem { Vid = 0x046D, Pid = 0xC31C, SerialNumber = "SN-0042", RuleName = "keyboard" };
            var allow = new Usb.USBFilterConfigItem { DeviceClass = 8, DeviceSubClass = 6, DeviceProtocol = 0x50, DeviceBCD = 0x0110, RuleName = "storage" };
            view.Object.RulesBlackList = new List<Usb.USBFilterConfigItem> { deny };
            view.Object.RulesWhiteList = new List<Usb.USBFilterConfigItem> { allow };

            view.Raise(v => v.SaveToDeviceEvent += null, EventArgs.Empty);
            var written = Argument<Usb.DPPConfigAdv>(view, "WriteToDevice").ToByteArray();
            AssertCrc(written);

            var read = new Usb.DPPConfigAdv();
            read.FromByteArray(written.Concat(Enumerable.Repeat((byte)0, 1024 - written.Length)).ToArray());
            string error;
            view.Setup(v => v.ReadDeviceData(out read, out error)).Returns(true);
            // Both lists are cleared, so any rules present after loading must come from the device
            // data.
            view.Object.RulesBlackList = view.Object.RulesWhiteList = null;
            view.Raise(v => v.LoadFromDeviceEvent += null, EventArgs.Empty);

            // Joins every compared field into one string, so one comparison per rule checks all of
            // them.
            Func<Usb.USBFilterConfigItem, string> text = r => string.Join(",", r.DeviceClass, r.DeviceSubClass, r.DeviceProtocol, r.Vid, r.Pid, r.DeviceBCD, r.SerialNumber, r.RuleName);
            Assert.Equal(new[] { text(deny) }, view.Object.RulesBlackList.Select(text));
            Assert.Equal(new[] { text(allow) }, view.Object.RulesWhiteList.Select(text));
        }
    }
}
