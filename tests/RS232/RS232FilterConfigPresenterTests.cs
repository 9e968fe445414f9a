/*
 * Exercises the serial filter presenter against a mocked view whose properties simply store
 * values. Each test raises view events the way the window would and checks the dialogs, device
 * writes and state changes that follow. All of them start from a view that has been loaded, given
 * a rate and a blacklist rule, and had its recorded calls cleared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.lanmeno.telvonia.ConfigModels.RS232Filter;
using com.lanmeno.telvonia.Presenters;
using com.lanmeno.telvonia.Presenters.RS232FilterConfig;
using com.lanmeno.telvonia.Views.Interfaces.RS232Filter;
using Moq;
using Xunit;

namespace comlanmenotelvonia.Tests.RS232
{
    public class RS232FilterConfigPresenterTests
    {
        /// <summary>
        /// SetupAllProperties makes every property keep what is assigned. Yes/no questions are
        /// always answered yes. The view is loaded before the rate and rule are set, and calls are
        /// cleared last, so verifications count only what each test does.
        /// </summary>
        private static Mock<IRS232FilterConfigView> LoadedView()
        {
            var view = new Mock<IRS232FilterConfigView>();
            view.SetupAllProperties();
            view.Setup(v => v.SerialPortNames).Returns(new[] { "/dev/ttyUSB1" });
            view.Setup(v => v.ShowYesNoDialog(It.IsAny<string>(), It.IsAny<string>())).Returns(true);
            new RS232FilterConfigPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);
            view.Object.CBR = "115200";
            view.Object.RulesBlackList = new List<RS232FilterConfigRule> { new RS232FilterConfigRule { Name = "reset", Data = "AT+RST" } };
            view.Invocations.Clear();
            return view;
        }

        [Fact]
        public void ExportedRulesImportBack()
        {
            var view = LoadedView();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // Both file dialogs return the same path, so the import reads exactly what the export
            // wrote.
            view.Setup(v => v.SelectFileForSave(It.IsAny<string>(), out path)).Returns(true);
            view.Setup(v => v.SelectFileForOpen(It.IsAny<string>(), out path)).Returns(true);
            view.Object.KeepAlive = 25;
            view.Object.RulesWhiteList = new List<RS232FilterConfigRule> { new RS232FilterConfigRule { Name = "ping", Data = "PING" } };

            view.Raise(v => v.ExportEvent += null, EventArgs.Empty);
            // Overwrites every exported value before importing, so the assertions can only pass if
            // the values came back from the file.
            view.Object.CBR = "9600";
            view.Object.KeepAlive = 0;
            view.Object.RulesBlackList = view.Object.RulesWhiteList = null;
            view.Raise(v => v.ImportEvent += null, EventArgs.Empty);

            File.Delete(path);
            view.Verify(v => v.ShowErrorDialog(It.IsAny<string>(), It.IsAny<string>()), Times.Never());
            Assert.Equal("115200", view.Object.CBR);
            Assert.Equal(25, view.Object.KeepAlive);
            Assert.Equal("reset:AT+RST", view.Object.RulesBlackList[0].Name + ":" + view.Object.RulesBlackList[0].Data);
            Assert.Equal("PING", view.Object.RulesWhiteList[0].Data);
            // The count covers export and import together.
            view.Verify(v => v.SelectTabRules(), Times.Exactly(2));
        }

        [Theory]
        [InlineData(DialogResult.Yes, 1, 1)]
        [InlineData(DialogResult.No, 0, 1)]
        [InlineData(DialogResult.Cancel, 0, 0)]
        public void DisconnectWithUnsavedRulesAsksToSaveFirst(DialogResult answer, int writes, int disconnects)
        {
            var view = LoadedView();
            string error;
            view.Setup(v => v.WriteToDevice(It.IsAny<SCConfigAdv>(), out error)).Returns(true);
            view.Setup(v => v.ShowYesNoCancelDialog(It.IsAny<string>(), It.IsAny<string>())).Returns(answer);
            // Marks the view as holding unsaved changes, so the disconnect prompts.
            view.Raise(v => v.ViewModified += null, EventArgs.Empty);

            view.Raise(v => v.DisconnectEvent += null, EventArgs.Empty);

            view.Verify(v => v.WriteToDevice(It.IsAny<SCConfigAdv>(), out error), Times.Exactly(writes));
            view.Verify(v => v.ShowDisconnected(), Times.Exactly(disconnects));
        }

        [Theory]
        [InlineData("/dev/ttyUSB1", 0)]
        [InlineData("/dev/ttyUSB7", 1)]
        public void PortThatDisappearsDisconnects(string selected, int disconnects)
        {
            var view = LoadedView();
            view.Object.SelectedSerialPort = selected;

            view.Raise(v => v.SerialPortRefreshEvent += null, EventArgs.Empty);

            view.Verify(v => v.ShowDisconnected(), Times.Exactly(disconnects));
        }

        [Theory]
        [InlineData("/dev/ttyUSB1", "/dev/ttyUSB1")]
        [InlineData("== Select ==", "/dev/ttyUSB0")]
        public void ClosingRemembersTheLastPort(string selected, string remembered)
        {
            var view = LoadedView();
            view.Object.LastConnectedSerialPort = "/dev/ttyUSB0";
            view.Object.SelectedSerialPort = selected;

            view.Raise(v => v.ViewClosing += null, EventArgs.Empty);

            Assert.Equal(remembered, view.Object.LastConnectedSerialPort);
            view.Verify(v => v.SaveSettings());
        }
    }
}
