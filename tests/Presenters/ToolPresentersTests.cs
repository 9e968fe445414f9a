/*
 * Tests the presenters of several smaller tools against Moq views and services: audio diode, flat
 * cable, PTT button over Bluetooth LE, RGB panel, RS-232 terminal, login and connection test. Each
 * test builds a view mock, lets the presenter subscribe to it, raises one or more view or device
 * events and then verifies the calls and property sets the presenter made. Device access sits
 * behind view methods such as TryWriteModelToDevice or behind IBleDevice. The mocks therefore
 * stand in for the hardware and also record what the presenter sent to it.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using com.lanmeno.telvonia.ConfigModels.FlatCable;
using com.lanmeno.telvonia.IO.Interfaces;
using com.lanmeno.telvonia.Presenters.AudioDiodeConfig;
using com.lanmeno.telvonia.Presenters.FlatCableReg;
using com.lanmeno.telvonia.Presenters.PTTConfig;
using com.lanmeno.telvonia.Presenters.RegUser;
using com.lanmeno.telvonia.Presenters.RGBPanelConfig;
using com.lanmeno.telvonia.Presenters.RS232Term;
using com.lanmeno.telvonia.Services.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.AudioDiode;
using com.lanmeno.telvonia.Views.Interfaces.FlatCable;
using com.lanmeno.telvonia.Views.Interfaces.PTT;
using com.lanmeno.telvonia.Views.Interfaces.RegUser;
using com.lanmeno.telvonia.Views.Interfaces.RS232Term;
using ConfigModels.PTT;
using Moq;
using Xunit;

namespace comlanmenotelvonia.Tests.Presenters
{
    public class ToolPresentersTests
    {
        /// <summary>
        /// Moq's Returns needs delegate types like these to set out parameters from a lambda,
        /// because Func cannot declare out parameters.
        /// </summary>
        private delegate bool WriteModel(FlatCableConfigModel model, out string error);
        private delegate bool ReadModel(out byte[] data, out byte checksum, out string error);

        /// <summary>
        /// Builds an audio diode view whose properties keep their values and whose port is already
        /// chosen; ConfigAppPresenterTests uses it too.
        /// </summary>
        internal static Mock<IAudioDiodeConfigView> AudioView(string port)
        {
            var view = new Mock<IAudioDiodeConfigView>();
            view.SetupAllProperties();
            view.Object.SelectedSerialPort = port;
            return view;
        }

        [Fact]
        public void AudioDiodeConnectsOnDummyCom()
        {
            // With DummyCOM the presenter connects without any device calls set up on the mock,
            // and it fills in T 500, input "Analog" and firmware "10:11:12:19".
            var view = AudioView("DummyCOM");
            new AudioDiodeConfigPresenter(view.Object);

            view.Raise(v => v.ConnectEvent += null, EventArgs.Empty);

            Assert.Equal(500, view.Object.T);
            Assert.Equal("Analog", view.Object.InputIf);
            view.VerifySet(v => v.Firmware = "10:11:12:19");
            view.Verify(v => v.HideAudioSettings());
            view.Verify(v => v.ShowConnected());
        }

        [Fact]
        public void AudioDiodeValidationBlocksSaveAndListsErrors()
        {
            var view = AudioView("COM1");
            new AudioDiodeConfigPresenter(view.Object);
            // These values make the Quiet Time and Mic Warning Time checks fail and let Mic Quiet
            // Time pass, which the message check below relies on.
            view.Object.T = 100; view.Object.Qt = 100; view.Object.Wt = 10; view.Object.T1 = 100; view.Object.Qt1 = 10; view.Object.Wt1 = 200;

            view.Raise(v => v.SaveToDeviceEvent += null, EventArgs.Empty);

            view.Verify(v => v.ShowErrorDialog(It.Is<string>(m => m.Contains("- Quiet Time") && m.Contains("- Mic Warning Time") && !m.Contains("Mic Quiet")),
                "Validation errors."));
            // A failed validation sends nothing to the device.
            view.Verify(v => v.SaveConfigToDevice(It.IsAny<string>(), It.IsAny<uint>(), It.IsAny<byte[]>()), Times.Never());
        }

        [Fact]
        public void AudioDiodeThirdFailedPasswordChangeDisconnects()
        {
            var view = AudioView("COM1");
            // The dialog always returns "old" and "new". ChangePassword is not set up on the mock,
            // so every attempt counts as failed.
            view.Setup(v => v.ShowChangePassword()).Returns(Tuple.Create("old", "new"));
            new AudioDiodeConfigPresenter(view.Object);

            for (var i = 0; i < 3; i++)
            {
                view.Raise(v => v.ChangePasswordEvent += null, EventArgs.Empty);
            }

            view.Verify(v => v.ChangePassword("COM1", "old", "new"), Times.Exactly(3));
            // The first two failures show the plain error, and the third shows the attempts
            // message and disconnects, so the limit is three attempts.
            view.Verify(v => v.ShowErrorDialog("Failed to change password.", "Change password"), Times.Exactly(2));
            view.Verify(v => v.ShowErrorDialog(It.Is<string>(m => m.StartsWith("Number of attempts")), "Change password"), Times.Once());
            view.Verify(v => v.ShowDisconnected(), Times.Once());
        }

        [Theory]
        [InlineData(0, null)]
        [InlineData(1, "Checksum error found while verifying")]
        [InlineData(2, "Verification error - make sure device is not in read-only mode")]
        public void FlatCableWritesEditorToDeviceAndVerifies(int device, string error)
        {
            // A zeroed 64-byte record serves as the editor model. Its Epoch must still be 0 at the
            // end, which shows that the presenter stamps the model it writes and not the editor.
            var editor = new FlatCableConfigModel();
            editor.FromByteArray(new byte[64]);
            editor.SerialNumber = editor.PartNumber = "N1";
            var view = new Mock<IFlatCableOfflineConfigView>();
            view.SetupAllProperties();
            view.Object.ModelEditor = editor;
            byte[] written = null;
            // The device checksum is the byte sum of the data, wrapping at 256.
            view.Setup(v => v.CalcDeviceChecksum(It.IsAny<byte[]>())).Returns<byte[]>(d => (byte)d.Sum(b => b));
            view.Setup(v => v.TryWriteModelToDevice(It.IsAny<FlatCableConfigModel>(), out It.Ref<string>.IsAny))
                .Returns(new WriteModel((FlatCableConfigModel m, out string e) => { written = m.ToByteArray(); e = null; return true; }));
            view.Setup(v => v.TryReadModelFromDevice(out It.Ref<byte[]>.IsAny, out It.Ref<byte>.IsAny, out It.Ref<string>.IsAny))
                .Returns(new ReadModel((out byte[] d, out byte c, out string e) =>
                {
                    // device picks the reply. With 0, the written bytes come back unchanged. With
                    // 1, they come back with a checksum one too high. With 2, the unstamped editor
                    // bytes come back, and they differ from what was written.
                    d = device == 2 ? editor.ToByteArray() : written;
                    c = (byte)(d.Sum(b => b) + (device == 1 ? 1 : 0));
                    e = null;
                    return true;
                }));
            new FlatCableOfflineConfigPresenter(view.Object);

            view.Raise(v => v.EventCopyEditorToDevice += null, EventArgs.Empty);

            // On success, ModelDevice holds an Epoch stamped within the last 5 seconds; after
            // either error it is null or not freshly stamped.
            Assert.Equal(error == null, view.Object.ModelDevice?.Epoch > DateTimeOffset.Now.ToUnixTimeSeconds() - 5);
            Assert.Equal(0, editor.Epoch);
            view.Verify(v => v.ShowErrorDialog(error, "Write error"), Times.Exactly(error == null ? 0 : 1));
        }

        [Fact]
        public void FlatCableConnectClearsDeviceDataThatCannotBeParsed()
        {
            var view = new Mock<IFlatCableOfflineConfigView>();
            view.SetupAllProperties();
            view.Object.SelectedSerialPort = "COM1";
            string error;
            var available = true;
            // The checksum matches, but the record ends early.
            var data = new byte[10];
            // Ten zero bytes sum to 0, so the checksum check passes and parsing is the step that
            // fails.
            byte checksum = 0;
            view.Setup(v => v.TryOpen(out error)).Returns(true);
            view.Setup(v => v.TryCheckDeviceDataAvailability(out available, out error)).Returns(true);
            view.Setup(v => v.TryReadModelFromDevice(out data, out checksum, out error)).Returns(true);
            view.Setup(v => v.ShowYesNoDialog(It.IsAny<string>(), It.IsAny<string>())).Returns(true);
            // The yes answer above confirms the clearing, which succeeds; the connect still
            // completes, with ModelDevice left null.
            view.Setup(v => v.TryClearDeviceData(out error)).Returns(true);
            new FlatCableOfflineConfigPresenter(view.Object);

            view.Raise(v => v.ConnectEvent += null, EventArgs.Empty);

            view.Verify(v => v.TryClearDeviceData(out error));
            view.Verify(v => v.ShowConnected());
            Assert.Null(view.Object.ModelDevice);
        }

        [Fact]
        public void FlatCablePortRefreshWithNoPortSelectedDisconnects()
        {
            var view = new Mock<IFlatCableOfflineConfigView>();
            // SetupAllProperties is not called, so SelectedSerialPort reads as null and no port is
            // selected after the refresh.
            view.Setup(v => v.SerialPortNames).Returns(new[] { "COM1" });
            new FlatCableOfflineConfigPresenter(view.Object);

            view.Raise(v => v.SerialPortRefreshEvent += null, EventArgs.Empty);

            view.Verify(v => v.CloseDevice());
            view.Verify(v => v.ShowDisconnected());
        }

        /// <summary>
        /// Builds a PTT view wired to a BLE mock with discovery started and three devices reported.
        /// dev1 is the selected device, and the three devices differ only in their BTDeviceInfo
        /// flags.
        /// </summary>
        private static Mock<IPTTConfigView> PttView(Mock<IBleDevice> ble)
        {
            var view = new Mock<IPTTConfigView>();
            view.Setup(v => v.BleView).Returns(ble.Object);
            view.Setup(v => v.BTSelectedId).Returns("dev1");
            new PTTConfigPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);
            view.Raise(v => v.DiscoverStart += null, EventArgs.Empty);
            foreach (var device in new[] { new BTDeviceInfo("dev1", "Button", true, false, false),
                new BTDeviceInfo("dev2", "Far", false, false, false), new BTDeviceInfo("dev3", "New", false, false, true) })
            {
                // Raised on the mock, as the BLE layer would raise it for each discovered device.
                ble.Raise(b => b.Added += null, new BTDiscoveryEventArgs(device));
            }
            return view;
        }

        [Fact]
        public void PttDiscoveryListsUsableDevices()
        {
            var view = PttView(new Mock<IBleDevice>());

            // dev1 is added twice, dev3 once and dev2 never; these counts pin down how the
            // presenter treats each flag combination used in PttView.
            view.Verify(v => v.BTAddDevice("dev1", "Button"), Times.Exactly(2));
            view.Verify(v => v.BTAddDevice("dev3", "New"), Times.Once());
            view.Verify(v => v.BTAddDevice("dev2", It.IsAny<string>()), Times.Never());
        }

        [Fact]
        public void PttConnectsThroughToConnectedWithBatteryLevel()
        {
            var rx = Guid.Parse("d973f2e1-b19e-11e2-9e96-0800200c9a66");
            var keepalive = Guid.Parse("D973F2A3-B19E-11E2-9E96-0800200C9A66");
            var config = "xx{\"msg_type\":\"CONFIG\",\"params\":{\"mac\":\"66:55\"}}$$";
            var ble = new Mock<IBleDevice>();
            var acked = new ManualResetEventSlim();
            // Reading this characteristic returns the device info bytes. From them the presenter
            // must set Model "Car", FwVersion "1.7", and Serial from the last six bytes as
            // 0a-1b-2c-3d-4e-5f.
            ble.Setup(b => b.ReadValueAsync(It.IsAny<Guid>(), Guid.Parse("D973F2A1-B19E-11E2-9E96-0800200C9A66")))
                .ReturnsAsync(new byte[] { 0x23, 0x47, 2, 1, 7, 0x0a, 0x1b, 0x2c, 0x3d, 0x4e, 0x5f });
            // Writing byte 112 makes the mock answer at once on rx with a CONFIG message that has
            // "xx" before it and "$$" after it; the presenter must still parse the Mac as 66:55.
            ble.Setup(b => b.WriteByteAsync(It.IsAny<Guid>(), It.IsAny<Guid>(), 112)).Callback(() =>
                ble.Raise(b => b.ValueChanged += null, new BTValueChangedEventArgs(rx, Encoding.ASCII.GetBytes(config), DateTimeOffset.Now)));
            // The presenter sends CONFIG_ACK after the config arrives, and acked lets the test
            // wait up to 3 seconds for this asynchronous step.
            ble.Setup(b => b.WriteStringAsync(It.IsAny<Guid>(), It.IsAny<Guid>(), "{\"msg_type\":\"CONFIG_ACK\"}")).Callback(() => acked.Set());
            var view = PttView(ble);

            view.Raise(v => v.Connect += null, EventArgs.Empty);
            Assert.True(acked.Wait(3000));
            // A change on the keepalive characteristic, after which the battery level 43 must be
            // shown.
            ble.Raise(b => b.ValueChanged += null, new BTValueChangedEventArgs(keepalive, BitConverter.GetBytes((short)0), DateTimeOffset.Now));

            view.Verify(v => v.SetConfigModel(It.Is<PTTConfigMessage>(m => m.Params.Mac == "66:55")));
            view.VerifySet(v => v.Model = "Car");
            view.VerifySet(v => v.FwVersion = "1.7");
            view.VerifySet(v => v.Serial = "0a-1b-2c-3d-4e-5f");
            view.VerifySet(v => v.Status = "Connected.");
            view.Verify(v => v.ShowBatteryLevel(43));
            // Ends the connection the test opened.
            view.Raise(v => v.Disconnect += null, EventArgs.Empty);
        }

        [Fact]
        public void PttDisconnectsAfterDiscoveryDroppedTheDevice()
        {
            var ble = new Mock<IBleDevice>();
            var view = PttView(ble);
            // Discovery drops the selected dev1 before the user disconnects.
            ble.Raise(b => b.Removed += null, new BTDiscoveryEventArgs(new BTDeviceInfo("dev1", "Button", true, false, false)));

            view.Raise(v => v.Disconnect += null, EventArgs.Empty);

            ble.Verify(b => b.DisconnectAsync());
            // Disconnect still calls DisconnectAsync after the device was dropped, and
            // ShowDisconnected is called twice in total.
            view.Verify(v => v.ShowDisconnected(), Times.Exactly(2));
        }

        [Fact]
        public void PttSavesConfigurationAsJson()
        {
            var ble = new Mock<IBleDevice>();
            string json = null;
            // Captures the JSON written to this characteristic. Returning a completed task lets
            // the presenter's await go on.
            ble.Setup(b => b.WriteStringAsync(It.IsAny<Guid>(), Guid.Parse("d973f2e2-b19e-11e2-9e96-0800200c9a66"), It.IsAny<string>()))
                .Callback<Guid, Guid, string>((s, c, j) => json = j).Returns(System.Threading.Tasks.Task.CompletedTask);
            var view = PttView(ble);
            view.Setup(v => v.Validated()).Returns(true);
            view.Setup(v => v.GetConfigModel()).Returns(new PTTConfigMessage { Params = new PTTParams { Mac = "11:22" } });

            view.Raise(v => v.Save += null, EventArgs.Empty);

            Assert.StartsWith("{\"msg_type\":\"CONFIG\",\"params\":{", json);
            // FromJson gets the text as a device would send it, with "$$" and trailing zero bytes
            // after the JSON.
            var read = JSonMessage.FromJson<PTTConfigMessage>(Encoding.ASCII.GetBytes(json + "$$\0\0\0"));
            Assert.Equal("11:22", read.Params.Mac);
            view.Verify(v => v.ShowMessage("Configuration saved successfuly."));
        }

        [Fact]
        public void RgbPanelDefaultsAreSavedToDeviceAsColourBytes()
        {
            var view = ConfigAppPresenterTests.RgbView();
            new RGBPanelConfigPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);
            view.Object.SelectedSerialPort = "COM1";
            view.Setup(v => v.ShowYesNoDialog(It.IsAny<string>(), It.IsAny<string>())).Returns(true);
            view.Raise(v => v.ViewModified += null, EventArgs.Empty);

            view.Raise(v => v.SaveToDeviceEvent += null, EventArgs.Empty);

            Assert.Equal(4, view.Object.NumOfChannels);
            // Four default colours of three bytes each are written at address 134252544, in
            // channel order: 0xFF,0,0 then 0,0xFF,0 then 0,0,0xFF then 0x80,0,0x80.
            view.Verify(v => v.SaveConfigToDevice("COM1", 134252544, new byte[] { 0xFF, 0, 0, 0, 0xFF, 0, 0, 0, 0xFF, 0x80, 0, 0x80 }));
            // The edits are on the device but in no file, so a new file still asks to save them.
            view.Raise(v => v.NewFileEvent += null, EventArgs.Empty);
            view.Verify(v => v.ShowYesNoCancelDialog(It.IsAny<string>(), It.IsAny<string>()));
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("port busy", true)]
        [InlineData("port busy", false)]
        public void Rs232TerminalConnectsThroughView(string failure, bool throws)
        {
            var view = new Mock<IRS232TermConfigView>();
            view.SetupAllProperties();
            string error = failure;
            // With a null failure, DoMyWork succeeds. Otherwise it either throws or returns false
            // with error set to the failure text, and both paths must show the same error dialog
            // with that text.
            view.Setup(v => v.DoMyWork("COM1", out error)).Returns(() => failure == null ? true : throws ? throw new Exception(failure) : false);
            new RS232TermPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);
            view.Object.SelectedSerialPort = "COM1";

            view.Raise(v => v.ConnectEvent += null, EventArgs.Empty);

            view.Verify(v => v.ShowConnected(), Times.Exactly(failure == null ? 1 : 0));
            view.Verify(v => v.ShowErrorDialog(failure, "Connection to device failed"), Times.Exactly(failure == null ? 0 : 1));
        }

        [Fact]
        public void LoginPassesServiceResultToView()
        {
            // Mock.Of with property conditions gives a view whose four getters return these
            // values.
            var view = Mock.Of<ILoginView>(v => v.ConnectionString == "db" && v.RegSite == "site" && v.UserName == "user" && v.Password == "pwd");
            var service = new Mock<IRegUserService>();
            int brand = 7;
            string msg = "welcome";
            // TryLogin reports brand 7 and the message "welcome" through its out parameters, and
            // the presenter must pass both on to SetLoginResult.
            service.Setup(s => s.TryLogin("site", "user", "pwd", out brand, out msg)).Returns(true);
            new RegUserLoginPresenter(view, service.Object);

            Mock.Get(view).Raise(v => v.EventLogin += null, EventArgs.Empty);

            // The presenter must copy the view's connection string to the service.
            service.VerifySet(s => s.ConnectionString = "db");
            Mock.Get(view).Verify(v => v.SetLoginResult(true, "welcome", 7));
        }

        [Theory]
        [InlineData(true, null)]
        [InlineData(false, "server down")]
        public void TestConnectionReportsResult(bool ok, string message)
        {
            var view = new Mock<ITestConnectionView>();
            var service = new Mock<IService>();
            // The out message must reach SetTestConnectionResult unchanged, whether it is null or
            // an error text.
            service.Setup(s => s.TestConnect(out message)).Returns(ok);
            new TestConnectionPresenter(view.Object, service.Object);

            view.Raise(v => v.EventTestConnection += null, view.Object, EventArgs.Empty);

            view.Verify(v => v.SetTestConnectionResult(ok, message));
        }
    }
}
