/*
 * Tests the file and port handling shared by the configuration tools through two of them, the RGB
 * panel presenter and the audio diode presenter. Each test builds a Moq view and passes it to a
 * presenter whose constructor subscribes to the view's events. The test then raises events as the
 * window would and checks what the presenter wrote back to the view or to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.lanmeno.telvonia.Presenters.AudioDiodeConfig;
using com.lanmeno.telvonia.Presenters.RGBPanelConfig;
using com.lanmeno.telvonia.Views.Interfaces.RGBPanel;
using Moq;
using Xunit;

namespace comlanmenotelvonia.Tests.Presenters
{
    public class ConfigAppPresenterTests
    {
        /// <summary>An RGB panel view that keeps its colours.</summary>
        internal static Mock<IRGBPanelView> RgbView()
        {
            // Stores colours set through SetColor so that GetColor returns them; an index that was
            // never set makes GetColor throw KeyNotFoundException.
            var colors = new Dictionary<int, Tuple<byte, byte, byte>>();
            var view = new Mock<IRGBPanelView>();
            // Plain properties such as NumOfChannels and SelectedSerialPort keep the value last
            // set, so the presenter and the test can read each other's writes.
            view.SetupAllProperties();
            view.Setup(v => v.SerialPortNames).Returns(new string[0]);
            // These four values make up the window titles checked below, such as "P - Prod Tool
            // v1.0 (name.xml)".
            view.Setup(v => v.PublisherShort).Returns("P");
            view.Setup(v => v.ProductTitle).Returns("Prod");
            view.Setup(v => v.ToolTitle).Returns("Tool");
            view.Setup(v => v.Version).Returns("1.0");
            view.Setup(v => v.SetColor(It.IsAny<int>(), It.IsAny<Tuple<byte, byte, byte>>()))
                .Callback<int, Tuple<byte, byte, byte>>((i, c) => colors[i] = c);
            view.Setup(v => v.GetColor(It.IsAny<int>())).Returns<int>(i => colors[i]);
            return view;
        }

        [Fact]
        public void SavesModelToXmlFileAndOpensItBack()
        {
            var view = RgbView();
            new RGBPanelConfigPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // Both dialogs return the same temporary path through the out argument, so Save As
            // writes the file and Open reads it back.
            view.Setup(v => v.SelectFileForSave(It.IsAny<string>(), out path)).Returns(true);
            view.Setup(v => v.SelectFileForOpen(It.IsAny<string>(), out path)).Returns(true);
            view.Object.NumOfChannels = 2;
            view.Object.SetColor(0, Tuple.Create<byte, byte, byte>(1, 2, 3));
            view.Object.SetColor(1, Tuple.Create<byte, byte, byte>(4, 5, 6));

            view.Raise(v => v.SaveAsFileEvent += null, EventArgs.Empty);
            // A new file resets the view to the default of 4 channels, so reading 2 afterwards
            // shows the values came from the file.
            view.Raise(v => v.NewFileEvent += null, EventArgs.Empty);
            Assert.Equal(4, view.Object.NumOfChannels);
            view.Raise(v => v.OpenFileEvent += null, EventArgs.Empty);

            File.Delete(path);
            view.Verify(v => v.ShowErrorDialog(It.IsAny<string>(), It.IsAny<string>()), Times.Never());
            Assert.Equal(2, view.Object.NumOfChannels);
            Assert.Equal(Tuple.Create<byte, byte, byte>(4, 5, 6), view.Object.GetColor(1));
            // Checked twice: once after Save As and once after Open, each time with the file name
            // in the title.
            view.Verify(v => v.SetViewTitle($"P - Prod Tool v1.0 ({Path.GetFileName(path)})"), Times.Exactly(2));
        }

        [Fact]
        public void FailedSaveLeavesTheExistingFileAsItWas()
        {
            var view = ToolPresentersTests.AudioView("COM1");
            new AudioDiodeConfigPresenter(view.Object);
            // Valid times, but no input interface chosen.
            view.Object.T = view.Object.T1 = 600;
            view.Object.Qt = view.Object.Wt = view.Object.Qt1 = view.Object.Wt1 = 60;
            // The file has known content, which shows that a failed save neither empties nor
            // replaces it.
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<old />");
            view.Setup(v => v.SelectFileForSave(It.IsAny<string>(), out path)).Returns(true);

            view.Raise(v => v.SaveAsFileEvent += null, EventArgs.Empty);

            var text = File.ReadAllText(path);
            File.Delete(path);
            Assert.Equal("<old />", text);
            // Only the caption is pinned; the message text may vary.
            view.Verify(v => v.ShowErrorDialog(It.IsAny<string>(), "Error saving file"));
        }

        [Fact]
        public void ModifiedViewMarksTitleDirty()
        {
            var view = RgbView();
            new RGBPanelConfigPresenter(view.Object);
            view.Raise(v => v.ViewLoaded += null, EventArgs.Empty);

            view.Raise(v => v.ViewModified += null, EventArgs.Empty);

            // A modified view puts "*" before the file name, which is untitled.xml while no file
            // has been chosen.
            view.Verify(v => v.SetViewTitle("P - Prod Tool v1.0 (*untitled.xml)"));
        }

        [Theory]
        [InlineData("COM3", "COM3")]
        [InlineData("COM7", "== Select ==")]
        public void ListsPortsPromptFirstWithLastPortSelected(string lastPort, string selected)
        {
            var view = RgbView();
            string[] items = null;
            // With NoDevice true, the list below includes "DummyCOM".
            view.Setup(v => v.NoDevice).Returns(true);
            view.Setup(v => v.SerialPortNames).Returns(new[] { "COM3", "COM1" });
            view.SetupSet(v => v.SerialPortItems = It.IsAny<string[]>()).Callback<string[]>(a => items = a);
            view.Object.LastConnectedSerialPort = lastPort;
            new RGBPanelConfigPresenter(view.Object);

            view.Raise(v => v.SerialPortRefreshEvent += null, EventArgs.Empty);

            // The prompt and DummyCOM come first, then the real ports sorted, so COM1 comes before
            // COM3 even though SerialPortNames lists COM3 first.
            Assert.Equal(new[] { "== Select ==", "DummyCOM", "COM1", "COM3" }, items);
            // COM3 is in the list, so it is selected again; COM7 is not, so the prompt is selected
            // instead.
            Assert.Equal(selected, view.Object.SelectedSerialPort);
        }
    }
}
