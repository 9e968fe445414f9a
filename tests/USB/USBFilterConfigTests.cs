/*
 * Runs the USB filter presenter against a mocked view that passes device calls, password dialogs,
 * logs and firmware reads on to a real window. That window talks to a board process on a file
 * port. Each test starts the board with its own arguments, builds the view, raises view events and
 * checks the dialogs and board state that follow. The Answers timer fills or closes the modal
 * dialogs the window opens while an event is being handled. Disconnection, export and the tabs use
 * the window or the mock alone, with no board.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using com.lanmeno.telvonia.ConfigModels.USBFilter;
using com.lanmeno.telvonia.Presenters.USBFilterConfig;
using com.lanmeno.telvonia.Toolkit.Usbids;
using com.lanmeno.telvonia.Views.Interfaces.USBFilter;
using comlanmenotelvonia.Tests.Board;
using Moq;
using USBFilterConfigApp;
using Xunit;

namespace comlanmenotelvonia.Tests.USB
{
    /// <summary>
    /// The USB filter presenter with a view whose device calls and password dialogs are those of
    /// the real window, against the stand-in USB board.
    /// </summary>
    [Collection("Board")]
    public class USBFilterConfigTests
    {
        private const string Port = "/tmp/ttyUSBFilterTest";

        /// <summary>
        /// Moq cannot take a method with out parameters as a Func. These delegate types let the
        /// window's read and write fill the mocked call's out values.
        /// </summary>
        private delegate bool Read(out DPPConfigAdv dt, out string error);
        private delegate bool Write(DPPConfigAdv dpp, out string error);

        /// <summary>
        /// Every board reports firmware 1:2:3:4 and acts as the USB board. Callers add options such
        /// as --log.
        /// </summary>
        private static BoardProcess StartBoard(params string[] more)
        {
            return new BoardProcess(Port, new[] { "--fw", "1:2:3:4", "--board", "usb" }.Concat(more).ToArray());
        }

        private static Mock<IUSBFilterConfigView> View(FormUSBFilterConfig form)
        {
            // The window must list and select the port itself, because its device methods run for
            // real.
            form.SerialPortItems = new[] { Port };
            form.SelectedSerialPort = Port;
            var view = new Mock<IUSBFilterConfigView>();
            view.SetupAllProperties();
            view.Setup(v => v.SerialPortNames).Returns(new[] { Port });
            view.Setup(v => v.ShowYesNoDialog(It.IsAny<string>(), It.IsAny<string>())).Returns(true);
            view.Setup(v => v.ShowEnterPasswordDialog()).Returns(form.ShowEnterPasswordDialog);
            view.Setup(v => v.ShowNewPasswordDialog()).Returns(form.ShowNewPasswordDialog);
            view.Setup(v => v.ShowChangePasswordDialog()).Returns(form.ShowChangePasswordDialog);
            view.Setup(v => v.TrySendPassword()).Returns(form.TrySendPassword);
            view.Setup(v => v.TryNewPassword()).Returns(form.TryNewPassword);
            view.Setup(v => v.TryChangePassword()).Callback(form.TryChangePassword);
            view.Setup(v => v.TryResetFactorySettings()).Callback(form.TryResetFactorySettings);
            view.Setup(v => v.GetSystemLog()).Returns(form.GetSystemLog);
            view.Setup(v => v.GetFw(It.IsAny<string>())).Returns<string>(form.GetFw);
            // These locals only name the out parameters in the setup expressions; their values are
            // never read.
            DPPConfigAdv dt;
            string error;
            view.Setup(v => v.ReadDeviceData(out dt, out error)).Returns(new Read(form.ReadDeviceData));
            view.Setup(v => v.WriteToDevice(It.IsAny<DPPConfigAdv>(), out error)).Returns(new Write(form.WriteToDevice));

            // The presenter goes on after an awaited web request; without the window's context
            // (Mono posts it to the thread that made the first window) it goes on in the pool.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            new USBFilterConfigPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);
            // The earlier context is put back at once, so the window's own code keeps it after
            // loading.
            SynchronizationContext.SetSynchronizationContext(context);
            // Polls for up to 600 × 100 ms, a minute, until the presenter subscribes to RFDEvent,
            // which this test takes as the sign that loading has finished. The invocations are
            // copied first because another thread may add to them.
            for (int i = 0; i < 600 && !view.Invocations.ToArray().Any(c => c.Method.Name == "add_RFDEvent"); i++)
            {
                Thread.Sleep(100);
            }
            // Selects the port again after loading, so every test starts with it selected,
            // whatever loading set.
            view.Object.SelectedSerialPort = Port;
            return view;
        }

        /// <summary>
        /// Raises the view event while Answers fills the password dialogs with the passwords in
        /// turn; returns the captions of the other dialogs the window showed.
        /// </summary>
        private static List<string> Raise(Mock<IUSBFilterConfigView> view, Action<IUSBFilterConfigView> add, params string[] passwords)
        {
            // The timer starts before the event is raised, so it is already running when a handler
            // opens a modal dialog. The captions are read before disposing stops it.
            using (var answers = new Answers(passwords))
            {
                view.Raise(add, EventArgs.Empty);
                return answers.Captions;
            }
        }

        /// <summary>
        /// Joins every rule field in a fixed order. Unset numeric fields appear as -1, as in the
        /// allow rule checked below.
        /// </summary>
        private static string Text(USBFilterConfigItem r)
        {
            return string.Join(",", r.DeviceClass, r.DeviceSubClass, r.DeviceProtocol, r.Vid, r.Pid, r.DeviceBCD, r.SerialNumber, r.RuleName);
        }

        [Fact]
        public void StartNamesVendorsProductsAndClassesFromBundledFiles()
        {
            // The data files are beside the program; the window names them relative to the working
            // directory, as the program is started from its folder.
            var cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            using (var form = new FormUSBFilterConfig())
            {
                form.Show();
                form.SetUsbIds(new UsbIds(form.UsbIdFilename, form.UsbClassFilename));
                // Put back only after SetUsbIds, because the data files are opened relative to the
                // working directory.
                Environment.CurrentDirectory = cwd;
                form.RulesBlackList = new List<USBFilterConfigItem>
                {
                    new USBFilterConfigItem { Vid = 0x046D, Pid = 0xC31C, DeviceClass = 3, DeviceSubClass = 1, DeviceProtocol = 1 }
                };

                // Finds the grid whose editor holds the very list instance assigned to
                // RulesBlackList.
                var grid = Controls(form).OfType<DataGridView>().First(g => (g.Parent as CtrlRules)?.Rules == form.RulesBlackList);
                var row = string.Join("|", grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                // The first and last cells are empty. Ids show as hex with their looked-up names,
                // an unset field shows as "any", and class, subclass and protocol show as two hex
                // digits followed by their joined names.
                Assert.Equal("|046D|Logitech, Inc.|C31C|Keyboard K120|any|03|01|01|Human Interface Device / Boot Interface Subclass / Keyboard|", row);
            }
        }

        [Fact]
        public void RulesTabTitleMarksUnsavedRules()
        {
            using (var form = new FormUSBFilterConfig())
            {
                var tab = Controls(form).OfType<TabPage>().Single(t => t.Name == "tabPageRules");

                form.SetTabRulesDirty(true);
                // Marking dirty twice still adds only one asterisk.
                form.SetTabRulesDirty(true);
                Assert.Equal("Rules*", tab.Text);

                form.SetTabRulesDirty(false);
                Assert.Equal("Rules", tab.Text);
            }
        }

        [Fact]
        public void ConnectSetsPasswordOnNewBoardAndRefusesWrongOne()
        {
            using (StartBoard())
            using (var form = new FormUSBFilterConfig())
            {
                var view = View(form);

                // A new board needs its password set and then given. Each text box in the dialogs
                // takes the next password, so three cover the first connection.
                Raise(view, v => v.ConnectEvent += null, "pw", "pw", "pw");
                view.VerifySet(v => v.Fw = "1:2:3:4");
                view.Verify(v => v.ShowConnected());

                // The password differs only in case and must be refused, so ShowConnected stays at
                // the single earlier call.
                Raise(view, v => v.ConnectEvent += null, "PW");
                view.Verify(v => v.ShowErrorDialog("Wrong password.", "Connection to device failed"));
                view.Verify(v => v.ShowConnected(), Times.Once());
            }
        }

        [Fact]
        public void LoadFromBoardThatWantsPasswordAsksForItThenReads()
        {
            using (StartBoard())
            using (var form = new FormUSBFilterConfig())
            {
                var view = View(form);

                // A new board: the password must be set, then given, before the read is allowed.
                Raise(view, v => v.LoadFromDeviceEvent += null, "pw", "pw", "pw");

                view.Verify(v => v.ShowEnterPasswordDialog(), Times.Exactly(2));
                view.Verify(v => v.ShowInfoDialog("Rules loaded successfully.", "Loading from device"));
                // A new board holds no rules, so the loaded blacklist is empty.
                Assert.Empty(view.Object.RulesBlackList);
            }
        }

        [Fact]
        public void SavedRulesLoadBackWithAnyFields()
        {
            using (StartBoard())
            using (var form = new FormUSBFilterConfig())
            {
                var view = View(form);
                Raise(view, v => v.ConnectEvent += null, "pw", "pw", "pw");
                // Five deny rules differ only in Pid and name, so a load that mixed up their order
                // or fields would fail the comparison.
                var deny = Enumerable.Range(0, 5).Select(i => new USBFilterConfigItem { Vid = 0x046D, Pid = 0xC31C + i, RuleName = "kbd" + i }).ToList();
                var allow = new List<USBFilterConfigItem> { new USBFilterConfigItem { DeviceClass = 8, DeviceSubClass = 6, SerialNumber = "SN-7", RuleName = "disk" } };
                view.Object.RulesBlackList = deny;
                view.Object.RulesWhiteList = allow;

                view.Raise(v => v.SaveToDeviceEvent += null, EventArgs.Empty);
                // Clears both lists, so the assertions can only pass with what was read from the
                // board.
                view.Object.RulesBlackList = view.Object.RulesWhiteList = null;
                view.Raise(v => v.LoadFromDeviceEvent += null, EventArgs.Empty);

                view.Verify(v => v.ShowErrorDialog(It.IsAny<string>(), It.IsAny<string>()), Times.Never());
                Assert.Equal(deny.Select(Text), view.Object.RulesBlackList.Select(Text));
                // The allow rule sets only class, subclass, serial number and name; every other
                // field comes back as -1.
                Assert.Equal(new[] { "8,6,-1,-1,-1,-1,SN-7,disk" }, view.Object.RulesWhiteList.Select(Text));
            }
        }

        [Fact]
        public void ExportedRulesImportBack()
        {
            using (var form = new FormUSBFilterConfig())
            {
                // No board runs here; export and import touch only the file, which both dialogs
                // point to.
                var view = View(form);
                var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
                view.Setup(v => v.SelectFileForSave(It.IsAny<string>(), out path)).Returns(true);
                view.Setup(v => v.SelectFileForOpen(It.IsAny<string>(), out path)).Returns(true);
                var rule = new USBFilterConfigItem { Vid = 0x0403, Pid = 0x6001, RuleName = "ftdi" };
                view.Object.RulesBlackList = new List<USBFilterConfigItem>();
                view.Object.RulesWhiteList = new List<USBFilterConfigItem> { rule };

                view.Raise(v => v.ExportEvent += null, EventArgs.Empty);
                view.Object.RulesWhiteList = null;
                view.Raise(v => v.ImportEvent += null, EventArgs.Empty);

                File.Delete(path);
                Assert.Equal(new[] { Text(rule) }, view.Object.RulesWhiteList.Select(Text));
            }
        }

        [Fact]
        public void LogsOfBothTypesComeNewestFirst()
        {
            var log = Path.GetTempFileName();
            // Seven info events need two requests of at most six.
            File.WriteAllLines(log, new[] { "0,1714550400,3" }.Concat(Enumerable.Range(1, 7).Select(i => $"1,{1714550400 + i * 3600},7")));
            using (StartBoard("--log", log))
            using (var form = new FormUSBFilterConfig())
            {
                var view = View(form);

                view.Raise(v => v.EventGetLogs += null, EventArgs.Empty);

                // Takes the last table the presenter handed to DataSourceLogs, which holds the
                // merged logs.
                var logs = (DataTable)view.Invocations.ToArray().Last(c => c.Method.Name == "set_DataSourceLogs").Arguments[0];
                var rows = logs.Rows.Cast<DataRow>().ToList();
                Assert.Equal(8, rows.Count);
                // Newest first: the last info event, seven hours after the base, leads.
                Assert.Equal(new DateTime(2024, 5, 1, 15, 0, 0), rows[0][0]);
                // The single type-0 event with id 3 is the oldest, so it comes last and shows as
                // Critical with its event text.
                Assert.Equal(new object[] { new DateTime(2024, 5, 1, 8, 0, 0), "Critical", "Configuration CRC error" }, rows[7].ItemArray);
            }
            File.Delete(log);
        }

        [Fact]
        public void LogsSetAfterTheLogsTabWasOpenedFillEveryColumn()
        {
            var logs = new DataTable();
            logs.Columns.AddRange(new[] { new DataColumn("Timestamp", typeof(DateTime)), new DataColumn("LogType"), new DataColumn("Event") });
            logs.Rows.Add(new DateTime(2024, 5, 1, 8, 0, 0), "Critical", "Configuration CRC error");
            using (var form = new FormUSBFilterConfig())
            {
                form.Show();
                form.SelectTabLogs();
                // Leaves the logs tab again before the data is set, as in the serial filter test.
                form.SelectTabsRules();

                form.DataSourceLogs = logs;
                form.SelectTabLogs();

                var row = Controls(form).OfType<DataGridView>().Single(g => g.Name == "dataGridViewLogs").Rows[0];
                Assert.Equal(logs.Rows[0].ItemArray, row.Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value));
            }
        }

        [Fact]
        public void ChangePasswordChecksOldOneAndNewOneConnects()
        {
            using (StartBoard())
            using (var form = new FormUSBFilterConfig())
            {
                var view = View(form);
                // Connecting a new board sets and then gives the password "old".
                Raise(view, v => v.ConnectEvent += null, "old", "old", "old");

                // A wrong old password ends with a failure dialog, and the next attempt shows only
                // the "Change password" dialog. Each list holds the captions of the non-password
                // dialogs that were closed.
                Assert.Equal(new[] { "Change password failed." }, Raise(view, v => v.ChangePasswordEvent += null, "bad", "new"));
                Assert.Equal(new[] { "Change password" }, Raise(view, v => v.ChangePasswordEvent += null, "old", "new"));
                // Only "new" is given, so the connection, the second counted below, proves the
                // change took effect.
                Raise(view, v => v.ConnectEvent += null, "new");

                view.Verify(v => v.ShowConnected(), Times.Exactly(2));
            }
        }

        [Fact]
        public void ResetErasesRulesAndLogs()
        {
            var log = Path.GetTempFileName();
            File.WriteAllLines(log, new[] { "1,1714550400,1" });
            using (StartBoard("--log", log))
            using (var form = new FormUSBFilterConfig())
            {
                var view = View(form);
                Raise(view, v => v.ConnectEvent += null, "pw", "pw", "pw");
                // Writes an all-default config, so the board holds a configuration before the
                // reset.
                Assert.True(form.WriteToDevice(new DPPConfigAdv(), out _));

                view.Raise(v => v.RFDEvent += null, EventArgs.Empty);

                view.Verify(v => v.ShowInfoDialog("Device was successfully reset and disconnected.", null));
                Assert.Empty(form.GetSystemLog().SelectMany(l => l.LogEvents));
                Assert.True(form.ReadDeviceData(out var config, out _));
                // After the reset every config byte reads as 0xFF, and the one log event is gone.
                Assert.All(config.ToByteArray(), b => Assert.Equal(0xFF, b));
            }
            File.Delete(log);
        }

        [Fact]
        public void DisconnectWithUnsavedRulesAsksAndClosingRemembersPort()
        {
            using (var form = new FormUSBFilterConfig())
            {
                var view = View(form);
                view.Setup(v => v.ShowYesNoCancelDialog(It.IsAny<string>(), It.IsAny<string>()))
                    .Returns(com.lanmeno.telvonia.Presenters.DialogResult.Cancel);
                view.Raise(v => v.ViewModified += null, EventArgs.Empty);
                // Clears the calls made by the setup, so the verifications below see only the
                // disconnect and the close.
                view.Invocations.Clear();

                view.Raise(v => v.DisconnectEvent += null, EventArgs.Empty);
                view.Raise(v => v.ViewClosing += null, EventArgs.Empty);

                view.Verify(v => v.ShowYesNoCancelDialog(It.IsAny<string>(), It.IsAny<string>()));
                view.Verify(v => v.ShowDisconnected(), Times.Never());
                // The port selected while the view was built is remembered on close and saved.
                Assert.Equal(Port, view.Object.LastConnectedSerialPort);
                view.Verify(v => v.SaveSettings());
            }
        }

        /// <summary>
        /// Same depth-first walk as in the serial form tests: each control comes before its
        /// children.
        /// </summary>
        private static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }

        /// <summary>
        /// Answers the window's dialogs from a timer that runs in their message loop: a password
        /// dialog gets the next passwords and OK, any other dialog is closed and its caption kept.
        /// </summary>
        private sealed class Answers : IDisposable
        {
            /// <summary>
            /// A forms timer ticks through the message loop of whatever modal dialog is open, so it
            /// can answer dialogs while ShowDialog blocks the test.
            /// </summary>
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };

            public List<string> Captions { get; } = new List<string>();

            public Answers(string[] passwords)
            {
                var queue = new Queue<string>(passwords);
                _timer.Tick += (s, e) =>
                {
                    // Copies the open modal forms first, because closing them changes
                    // Application.OpenForms.
                    foreach (var dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        // Each text box of a password dialog takes the next password. If the queue
                        // runs out, Dequeue throws inside the tick.
                        if (dialog is FormPasswordSecureBase)
                            dialog.Controls.OfType<TextBox>().ToList().ForEach(t => t.Text = queue.Dequeue());
                        else
                            Captions.Add(dialog.Text);
                        // Setting DialogResult on a modal form closes it, so every dialog found,
                        // password or not, is answered OK.
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                _timer.Start();
            }

            public void Dispose()
            {
                // Stops the timer, so later dialogs outside Raise are left alone.
                _timer.Dispose();
            }
        }
    }
}
