/*
 * Drives the serial filter window against a board process on a file port, together with the
 * presenter where start-up and disconnection are tested. The tests cover the title and selected
 * port at start, the firmware and device type read from the board, and which edits mark the view
 * modified. They also cover a config written and read back byte for byte, the cursor after a
 * failed access, log paging, filling the logs grid, and a factory reset. Tests that start a board
 * share one collection, so they never run at once on the same port.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using com.lanmeno.telvonia.ConfigModels.RS232Filter;
using com.lanmeno.telvonia.Presenters.RS232FilterConfig;
using com.lanmeno.telvonia.Views.Interfaces.RS232Filter;
using comlanmenotelvonia.Tests.Board;
using RS232FilterConfigApp;
using Xunit;

namespace comlanmenotelvonia.Tests.RS232
{
    /// <summary>
    /// Classes in the "Board" collection run one after another, so only one board process runs at a
    /// time.
    /// </summary>
    [Collection("Board")]
    public class RS232FilterConfigFormTests
    {
        private const string Port = "/tmp/ttyRS232Test";

        /// <summary>
        /// Lists the port before selecting it, so the selection names an item the form offers.
        /// </summary>
        private static FormRS232FilterConfig Form(string port = Port)
        {
            var form = new FormRS232FilterConfig { SerialPortItems = new[] { port } };
            form.SelectedSerialPort = port;
            return form;
        }

        /// <summary>
        /// Walks the control tree depth first, giving each control before its children, so nested
        /// grids and editors can be found by type or name.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Builds a fresh config on each call. Comparing two separate builds in the round-trip test
        /// therefore checks the bytes, not one shared object.
        /// </summary>
        private static SCConfigAdv Config()
        {
            var sc = new SCConfigAdv { ConfigType = 0xBB, ConfigSize = SCConfigAdv.Size, CBR = 3, KeepAlive = 25, KeepAliveDE = 10 };
            sc.StFlashHeader.WIncrementalNumber = 1;
            sc.StFlashHeader.WCRC = 0x1234;
            sc.BlackList.Add(new RS232FilterConfigRule { Name = "reset", Data = "AT+RST" });
            sc.BlackList.Add(new RS232FilterConfigRule { Name = "format", Data = "FORMAT C:" });
            sc.WhiteList.Add(new RS232FilterConfigRule { Name = "ping", Data = "PING" });
            return sc;
        }

        [Fact]
        public void StartListsBoardPortAndSelectsLastOne()
        {
            const string port = "/dev/ttyUSB7";
            using (new BoardProcess(port))
            using (var form = new FormRS232FilterConfig())
            {
                // The presenter is only constructed; it wires itself to the form, and the test
                // keeps no reference to it.
                new RS232FilterConfigPresenter(form);
                // Set before Show, so the port the presenter selects on start-up is this one.
                form.LastConnectedSerialPort = port;

                form.Show();

                Assert.Equal("Telvonia - RS-232 Passthrough Isolator Tool v1.03", form.Text);
                Assert.Equal(port, form.SelectedSerialPort);
            }
        }

        [Fact]
        public void PortThatDisappearsDisconnects()
        {
            const string port = "/dev/ttyUSB7";
            using (var form = new FormRS232FilterConfig())
            {
                new RS232FilterConfigPresenter(form);
                // The board runs only inside this block; leaving it removes the port while the
                // form believes it is connected.
                using (new BoardProcess(port))
                {
                    form.LastConnectedSerialPort = port;
                    form.Show();
                    form.DeviceType = DeviceTypes.RS232FilterConfigurator;
                }

                var watch = Stopwatch.StartNew();
                // Pumps messages for up to three seconds, because the form notices the missing
                // port only in handlers run by its message loop.
                while (form.DeviceType != DeviceTypes.RS232Passthrough && watch.ElapsedMilliseconds < 3000)
                    Application.DoEvents();

                Assert.Equal(DeviceTypes.RS232Passthrough, form.DeviceType);
            }
        }

        [Theory]
        [InlineData("0", "RS-232 Passthrough Isolator")]
        [InlineData("1", "RS-232 Filter Configurator")]
        public void DeviceTypeFromBoardNamesTheProduct(string config, string title)
        {
            // The --config value sets the device type the board reports: 0 gives the passthrough
            // product title and 1 the filter configurator title.
            using (new BoardProcess(Port, "--fw", "1:2:3:4", "--config", config))
            using (var form = Form())
            {
                // Returns the firmware string and the device type as a number, cast here to the
                // enum the form uses.
                var (fw, deviceType) = form.GetFw(Port);
                form.DeviceType = (DeviceTypes)deviceType;

                Assert.Equal("1:2:3:4", fw);
                Assert.Equal(title, form.ProductTitle);
            }
        }

        [Fact]
        public void EditingSettingsOrRulesMarksViewModified()
        {
            using (var form = Form())
            {
                var modified = 0;
                form.ViewModified += (s, e) => modified++;
                // Assigning rules from code must not count as an edit, so the counter stays at
                // zero.
                form.RulesBlackList = new List<RS232FilterConfigRule> { new RS232FilterConfigRule { Name = "reset", Data = "AT+RST" } };
                Assert.Equal(0, modified);

                // Picking index 2 in the settings combo box is one edit. It must show up as CBR
                // "38400".
                All(form).OfType<CtrlSettings>().Single().Controls.OfType<ComboBox>().Single().SelectedIndex = 2;
                var grid = All(All(form).OfType<CtrlRules>().Single(c => c.Name == "ctrlBlackRulesEditor")).OfType<DataGridView>().Single();
                // Column 1 holds the rule's Data. Changing it is the second edit, and it must
                // reach the list returned by RulesBlackList.
                grid.Rows[0].Cells[1].Value = "AT+RST2";

                Assert.Equal(2, modified);
                Assert.Equal("38400", form.CBR);
                Assert.Equal("AT+RST2", form.RulesBlackList.Single().Data);
            }
        }

        [Fact]
        public void ConfigWrittenToDeviceReadsBackEqual()
        {
            using (new BoardProcess(Port))
            using (var form = Form())
            {
                // The error text is passed as the assertion message, so a failed write or read
                // shows why.
                Assert.True(form.WriteToDevice(Config(), out var error), error);
                Assert.True(form.ReadDeviceData(out var read, out error), error);

                Assert.Equal(Config().ToByteArray(), read.ToByteArray());
            }
        }

        [Fact]
        public void FailedDeviceAccessEndsTheWait()
        {
            // No board serves this port, so both device calls fail.
            using (var form = Form("/tmp/ttyRS232NoBoard"))
            {
                Assert.False(form.ReadDeviceData(out _, out var error));
                // The form must have put its cursor back after the failed read; the same holds
                // after the failed write below.
                Assert.Equal(Cursors.Default, form.Cursor);

                Assert.False(form.WriteToDevice(Config(), out error));
                Assert.Equal(Cursors.Default, form.Cursor);
            }
        }

        [Fact]
        public void SystemLogIsReadInPagesOfSixPerType()
        {
            var log = Path.GetTempFileName();
            // Each line is type, Unix time, event id. Here there are eight events of type 0 and
            // two of type 1, a minute apart, with ids 1 to 10.
            File.WriteAllLines(log, Enumerable.Range(0, 10).Select(i => $"{(i < 8 ? 0 : 1)},{1714550400 + i * 60},{i + 1}"));
            using (new BoardProcess(Port, "--config", "1", "--log", log))
            using (var form = Form())
            {
                var pages = form.GetSystemLog();

                // Pages hold at most six events of one type: type 0 splits into 6 and 2, and type
                // 1 fits in one page of 2.
                Assert.Equal(new[] { "0:6", "0:2", "1:2" }, pages.Select(p => $"{p.LogType}:{p.LogEvents.Count}"));
                // The second page carries the last two type-0 events, i = 6 and 7, whose ids are i
                // + 1.
                Assert.Equal(new byte[] { 7, 8 }, pages[1].LogEvents.Select(e => e.EventId));
                // The last event has i = 9, so its time is the base plus 540 seconds, nine minutes
                // after the first.
                Assert.Equal(new DateTime(2024, 5, 1, 8, 9, 0), pages[2].LogEvents[1].EventDateTime);
            }
            File.Delete(log);
        }

        [Fact]
        public void LogsSetAfterTheLogsTabWasOpenedFillEveryColumn()
        {
            var logs = new DataTable();
            logs.Columns.AddRange(new[] { new DataColumn("Timestamp", typeof(DateTime)), new DataColumn("LogType"), new DataColumn("Event") });
            logs.Rows.Add(new DateTime(2024, 5, 1, 8, 0, 0), "Critical", "Configuration CRC error");
            using (var form = Form())
            {
                form.Show();
                form.DeviceType = DeviceTypes.RS232FilterConfigurator;
                // The logs tab is opened once and left before data arrives. The data is then set
                // while another tab is showing.
                form.SelectTabLogs();
                form.SelectTabRules();

                form.DataSourceLogs = logs;
                form.SelectTabLogs();

                var row = All(form).OfType<DataGridView>().Single(g => g.Name == "dataGridViewLogs").Rows[0];
                // The grid's first column is left out; the remaining cells must match the row's
                // three values in order.
                Assert.Equal(logs.Rows[0].ItemArray, row.Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value));
            }
        }

        [Fact]
        public void FactoryResetLeavesNoConfiguration()
        {
            using (new BoardProcess(Port))
            using (var form = Form())
            {
                Assert.True(form.WriteToDevice(Config(), out var error), error);

                // Resets the board that was just given a full config, so the read below shows what
                // the reset left.
                form.TryResetFactorySettings();

                Assert.True(form.ReadDeviceData(out var read, out error), error);
                var model = new RS232FilterConfigModel(read);
                // An unset rate comes back as the model's UnsetCBR, and both rule lists come back
                // empty.
                Assert.Equal(RS232FilterConfigModel.UnsetCBR, model.CBR);
                Assert.Empty(model.BlackListBackend);
                Assert.Empty(model.WhiteListBackend);
            }
        }
    }
}
