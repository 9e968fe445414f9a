/*
 * Binds an RGB panel view to a model that holds one red/green/blue color per channel, and tracks
 * whether a device is connected. The constructor subscribes to the view's connect, disconnect and
 * save-to-device events. CopyModelToView and CopyViewToModel move the channel colors between the
 * model's list and the view's indexed slots. The private _connected flag is set by a connect
 * attempt that gets past the firmware read. It is cleared when a connect fails and in Disconnect.
 * A serial port refresh reads the flag and drops the link when the user has switched to a
 * different port.
 */
using com.lanmeno.telvonia.ConfigModels.RGBPanel;
using com.lanmeno.telvonia.Views.Interfaces.RGBPanel;
using System;
using com.lanmeno.telvonia.Views.Interfaces;

namespace com.lanmeno.telvonia.Presenters.RGBPanelConfig
{
    public class RGBPanelConfigPresenter 
        : ConfigAppPresenter<IRGBPanelView,RGBPanelConfigModel>
    {
        #region Fields

        /// <summary>
        /// Read by OnSerialPortRefresh to decide whether a port change should trigger Disconnect.
        /// </summary>
        private bool _connected = false;

        #endregion

        public RGBPanelConfigPresenter(IRGBPanelView view) : base(view)
        {
            view.ConnectEvent += OnConnect;
            view.DisconnectEvent += OnDisconnect;
            view.SaveToDeviceEvent += OnSaveToDevice;
        }

        /// <summary>
        /// The channel count is set before the colors, and colors go to the same indices as the
        /// model array, so a four-channel model fills view slots 0 through 3.
        /// </summary>
        protected override void CopyModelToView(RGBPanelConfigModel model, IRGBPanelView view)
        {
            View.NumOfChannels = model.Channels.Length;
            for (var i = 0; i < model.Channels.Length; i++)
            {
                view.SetColor(i, new Tuple<byte, byte, byte>(model.Channels[i].R, model.Channels[i].G, model.Channels[i].B));
            }
        }

        protected override RGBPanelConfigModel CopyViewToModel(IRGBPanelView view)
        {
            // The base builds the model, then its channel list is cleared and refilled so it ends
            // with exactly NumOfChannels entries in view order.
            RGBPanelConfigModel model = base.CopyViewToModel(view);

            model.ChannelList.Clear();
            for (var i = 0; i < view.NumOfChannels; i++)
            {
                Tuple<byte, byte, byte> channelColor = view.GetColor(i);
                model.ChannelList.Add(new ChannelColor() { R = channelColor.Item1, G = channelColor.Item2, B = channelColor.Item3 });
            }

            return model;
        }
        /// <summary>
        /// Four channels are returned when no other model is available.
        /// </summary>
        protected override RGBPanelConfigModel GetDefaultModel()
        {
            RGBPanelConfigModel result = new RGBPanelConfigModel();
            result.ChannelList.AddRange(new ChannelColor[]
            {
                new ChannelColor() {R = 0xFF, G = 0x00, B = 0x00 },
                new ChannelColor() {R = 0x00, G = 0xFF, B = 0x00 },
                new ChannelColor() {R = 0x00, G = 0x00, B = 0xFF },
                new ChannelColor() {R = 0x80, G = 0x00, B = 0x80 }
            });
            return result;
        }

        /// <summary>
        /// The base refresh runs first. Then, if connected on port A and the selection now reads
        /// port B, the link is dropped.
        /// </summary>
        protected override void OnSerialPortRefresh(object sender, EventArgs e)
        {
            base.OnSerialPortRefresh(sender, e);
            if (_connected && View.SelectedSerialPort != View.LastConnectedSerialPort)
                Disconnect();
        }

        #region EventHandlers
        private void OnConnect(object sender, EventArgs e)
        {
            // An empty selection stops here with a warning, before any device access.
            if (string.IsNullOrEmpty(View.SelectedSerialPort))
            {
                View.ShowWarningDialog("Please select a serial port.");
                return;
            }

            // Kept as the reported firmware when the port is "DummyCOM", because GetFw is skipped
            // for that name.
            string gotFw = "10:11:12:19";  // defaultFw
            try
            {
                if (View.SelectedSerialPort != "DummyCOM")
                    gotFw = View.GetFw(View.SelectedSerialPort).fw;
                // The flag is set before the port is remembered and the settings are saved, so a
                // failure in those later steps reaches the catch and clears it again.
                _connected = true;

                // save the port being connected successfully
                if (View.SelectedSerialPort != "== Select ==")
                {    // only with valid SelectedSerialPort
                    View.LastConnectedSerialPort = View.SelectedSerialPort;
                }
                View.SaveSettings();

                View.SetFirmware(gotFw);
                SetViewStatus("Connected", 2000);
                View.ShowConnected();
            }
            catch (Exception ex)
            {
                View.ShowErrorDialog("Failed to coonect to device on " + View.SelectedSerialPort + ", error: " + ex.Message);
                _connected = false;
            }
        }

        private void OnSaveToDevice(object sender, EventArgs e)
        {
            SaveToDevice(0x08008800);
        }

        private void OnDisconnect(object sender, EventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// The base disconnect runs first, then the flag is cleared, so a later port refresh will
        /// not call Disconnect a second time.
        /// </summary>
        protected override void Disconnect()
        {
            base.Disconnect();
            _connected = false;
        }
        #endregion
    }
}
