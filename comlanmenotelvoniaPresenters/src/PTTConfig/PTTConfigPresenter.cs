/*
 * Drives a Bluetooth LE configuration screen for a PTT device. Discovery handlers keep _devices
 * and the view's device list in step. Connecting checks pairing, reads an 11-byte server-info
 * value and asks for the configuration. A 500 ms one-shot timer then polls the notification bytes
 * collected in _valueBufferStream until a CONFIG JSON message parses. After that the presenter
 * acknowledges the message and watches keep-alive notifications against a 15 s timeout; the first
 * keep-alive shows the configuration and later ones update the battery level. _mainTimer is shared
 * by both phases, and every disconnect path ends in DisconnectNoViewAsync, which detaches
 * handlers, drops the buffer, disconnects and unpairs.
 */
using com.lanmeno.telvonia.IO.Interfaces;
using com.lanmeno.telvonia.Views.Interfaces.PTT;
using ConfigModels.PTT;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;

namespace com.lanmeno.telvonia.Presenters.PTTConfig
{
    public sealed class PTTConfigPresenter
    {
        /// <summary>
        /// GATT UUIDs of the message service: JSON is written to the TX characteristic and arrives
        /// through notifications on the RX characteristic.
        /// </summary>
        const string _chatServHandle = "d973f2e0-b19e-11e2-9e96-0800200c9a66";
        const string _charUuidTX = "d973f2e2-b19e-11e2-9e96-0800200c9a66";
        const string _charUuidRX = "d973f2e1-b19e-11e2-9e96-0800200c9a66";

        /// <summary>
        /// Second service: server info is read once after connecting, the client-event
        /// characteristic receives the one-byte request, and keep-alive and server-event
        /// notifications are subscribed after the acknowledgement.
        /// </summary>
        const string _chatEnvHandle = "D973F2A0-B19E-11E2-9E96-0800200C9A66";
        const string _charServerInfo = "D973F2A1-B19E-11E2-9E96-0800200C9A66";
        const string _charClientEvent = "D973F2A2-B19E-11E2-9E96-0800200C9A66";
        const string _charKeepAlive = "D973F2A3-B19E-11E2-9E96-0800200C9A66";
        const string _charServerEvent = "D973F2A4-B19E-11E2-9E96-0800200C9A66";

        /// <summary>
        /// _charClientEventConf is the request byte written by HandleConnectionFlowOld.
        /// </summary>
        const byte _charClientEventConf = 121;
        const byte _charServerEventDisconnect = 22;

        /// <summary>
        /// ConfPacketStart is the request byte written by HandleConnectionFlow.
        /// </summary>
        const byte ConfPacketStart = 112;
        const byte ConfPacketNext  = 113;
        const byte ConfPacketEnd   = 114;

        private readonly IPTTConfigView _view;
        /// <summary>
        /// Discovery handlers change this list under a lock on it and redraw the view from it, so
        /// both lists keep the same order; connect and disconnect look devices up in it by id.
        /// </summary>
        private readonly List<BTDeviceInfo> _devices = new List<BTDeviceInfo>();

        /// <summary>
        /// Set by the first keep-alive after the configuration is read (or by DummyConnect), not
        /// when the link comes up; cleared on every disconnect.
        /// </summary>
        private bool _connected;
        private bool _discovering;
        /// <summary>
        /// _mainTimer serves two phases: 500 ms one-shot polling for the configuration, then the 15
        /// s keep-alive timeout. Each phase attaches its own Elapsed handler and removes it when
        /// the timer fires, and DisconnectNoViewAsync removes both.
        /// </summary>
        private readonly System.Timers.Timer _mainTimer   = new System.Timers.Timer();
        private readonly System.Timers.Timer _statusTimer = new System.Timers.Timer();
        private string _btDeviceName;
        private string _deviceModel;
        private string _deviceFwVersion;
        private string _deviceSerial;
        
        /// <summary>
        /// Expected values of bytes 0 and 1 of the server-info value.
        /// </summary>
        private readonly byte[] _charServerInfoUuidButton = new byte[] { 0x23, 0x47 };
        /// <summary>
        /// Indexed by byte 2 of server info; values 0 to 3 are accepted and anything larger throws.
        /// </summary>
        private readonly string[] _deviceModels = new string[] { "Parking A", "Parking B", "Car", "Universal" };
        private const int _valueChangedTimeout = 500;
        /// <summary>
        /// With 20 retries the configuration is tried up to 21 times, 500 ms apart, which is about
        /// 10.5 s before giving up.
        /// </summary>
        private const int _maxConfReadRetries = 20;
        private int _confReadCount;
        private const int ValueBufferLength = 1024;
        /// <summary>
        /// Collects RX notification bytes. HandleConnectionFlow replaces it with a new stream, and
        /// a disconnect disposes it and sets it to null.
        /// </summary>
        private MemoryStream _valueBufferStream;
        private const int _keepaliveTimeout = 15 * 1000;
        /// <summary>
        /// Voltage range that CalcPercentage maps to 0 to 100 percent.
        /// </summary>
        private const double _batteryVoltMax = 3.3;
        private const double _batteryVoltMin = 2.1;
        /// <summary>
        /// Set by the polling timer once parsed, but only handed to the view when the first
        /// keep-alive arrives.
        /// </summary>
        private PTTConfigMessage _configMessage;
        //---------------------------------------------------------------------------------------------------
        public PTTConfigPresenter(IPTTConfigView view)
        {
            _view = view;
            // All other view events are subscribed only once ViewLoaded fires.
            _view.ViewLoaded += OnViewLoaded;

        //---------------------------------------------------------------------------------------------------
        }
        private void OnViewLoaded(object sender, EventArgs e)
        {
            // The view starts idle: disconnected, not discovering, with a plain status.
            _view.ShowDisconnected();
            _view.ShowStoptDiscovering();
            _view.Status = "Ready";
            _view.Connect       += OnConnect;
            _view.Disconnect    += OnDisconnect;

            _view.DiscoverStart += OnDiscoverStart;
            _view.DiscoverStop  += OnDiscoverStop;
            
            _view.Save          += OnViewSave;
            _view.TriggerChanged += OnTriggerChanged;
            _view.FormClosing += OnFormClosing;
        }

        private async void OnFormClosing(object sender, EventArgs e)
        {
            if(_connected)
            {
                // The no-view variant is used so that no disconnecting status is shown before
                // FormClose.
                await DisconnectNoViewAsync(true);
            }
            _view.FormClose();
        }

        private void OnTriggerChanged(object sender, EventArgs e)
        {
            // Only a Trigger value is handled; anything else is ignored.
            if (!(_view.CurrentTrigger is Trigger data))
            {
                return;
            }
            // A CloseBT trigger has any non-zero Duration, e.g. 5, reset to 0; other actions keep
            // their duration.
            if(data.Action   == Actions.CloseBT && 
               data.Duration != 0)
            {
                data.Duration = 0;
            }
        }

        //-----------------------------------------------------------------------------------------------------
        private void OnDiscoverStart(object sender, EventArgs e)
        {
            _discovering = true;
            _view.ShowStartDiscovering();
            SetViewStatus("Discovery started.");
            // Both lists are emptied so that the new discovery's Added events rebuild them.
            _view.BTClearDevices();
            _devices.Clear();
            // These handlers are removed again in DiscoveryStop. Starting twice without stopping
            // adds them a second time.
            _view.BleView.Added     += OnBtManagerAdded;
            _view.BleView.Updated   += OnBtManagerUpdated;
            _view.BleView.Removed   += OnBtManagerRemoved;
            _view.BleView.Completed += OnBtManagerCompleted;
            _view.BleView.DiscoveryStart();
        }

        //---------------------------------------------------------------------------------------------------
        private async void OnViewSave(object sender, EventArgs e)
        {
            // Nothing is sent unless the view's validation passes.
            if(!_view.Validated())
            {
                return;
            }
            try
            {
                _view.ShowSaving();
                // The whole model is serialized to JSON and written as one string to the TX
                // characteristic.
                string json = _view.GetConfigModel().ToJson();
                await _view.BleView.WriteStringAsync(Guid.Parse(_chatServHandle),
                                                    Guid.Parse(_charUuidTX), 
                                                    json);
                _view.ShowConnected();
                _view.ShowMessage("Configuration saved successfuly.");
            }
            catch (Exception ex)
            {
                // A write failure is reported, then the link is torn down through DisconnectAsync,
                // which also unpairs the selected device if it is still listed.
                _view.ShowError(ex.Message, "Bluetooth write error");
                await DisconnectAsync();
            }
        }

        //---------------------------------------------------------------------------------------------------
        private async void OnConnect(object sender, EventArgs e)
        {
            // A selection is required; a selected id that is no longer in _devices also returns
            // silently below.
            if (_view.BTSelectedId == null)
            {
                return;
            }
            try
            {
                if (_discovering)
                {
                    // Stopping discovery also detaches the four discovery handlers before the
                    // connection starts.
                    DiscoveryStop();
                }

                var btDevice = GetBTDeviceInfo(_view.BTSelectedId);

                if (btDevice == null)
                {
                    return;
                }

                // Connected but not paired: a confirm-only pairing is tried, then the user is told
                // to re-add the device. The lists are cleared, so a new discovery is needed.
                if (!btDevice.IsPaired &&
                     btDevice.IsConnected)
                {
                    await _view.BleView.CustomPairConfirmOnlyAsync(btDevice.Id);
                    _view.ShowMessage("Device requires new pairing for configuration.\r\n\r\n" +
                                      "Please go to Windows \"Bluetooth & other devices\" to\r\n" +
                                      "(1) remove this device\r\n" +
                                      "(2) add the device again\r\n" +
                                      "(3) try to connect");
                    _view.BTClearDevices();
                    _devices.Clear();

                    return;
                }

                // Neither paired nor connected: no connection is attempted.
                if (!btDevice.IsPaired &&
                    !btDevice.IsConnected)
                {
                    _view.ShowMessage("Device not paired.\r\n\r\n" +
                                      "Please use Windows \"Bluetooth & other devices\" settings to" +
                                      " add this device and try to connect again");
                    _view.BTClearDevices();
                    _devices.Clear();
                    return;
                }

                _view.ShowConnecting();
                _btDeviceName = btDevice.Name;

                // Stays false until the first keep-alive; see OnCharKeepAliveValueChanged.
                _connected = false;
                
                // A timeout of 0 keeps this status on screen until the next status is set.
                SetViewStatus("Connecting...", 0);

                await _view.BleView.ConnectAsync(_view.BTSelectedId);
                // Attached only after ConnectAsync succeeds, and removed again in
                // DisconnectNoViewAsync.
                _view.BleView.Disconnected += BtManager_Disconnected;

                // Returns once the request is sent and the poll timer is running; the rest
                // continues in the timer and notification handlers.
                await HandleConnectionFlow();
                
            }
            catch (Exception ex)
            {
                // A failure in the checks, the connect or the setup tears the link down before the
                // error is shown.
                await DisconnectAsync();
                _view.ShowError("Connection failure: " + ex.Message);
            }
        }

        /// <summary>
        /// Raised by the BLE view when the link drops; runs the full disconnect with view updates.
        /// </summary>
        private async void BtManager_Disconnected(object sender, EventArgs e)
        {
            await DisconnectAsync();
        }

        /// <summary>
        /// Same sequence as HandleConnectionFlow, except that it writes _charClientEventConf as the
        /// request byte and keeps whatever buffer stream exists.
        /// </summary>
        private async Task HandleConnectionFlowOld()
        {
            await ReadServerInfoAsync();

            _confReadCount = 0;
            _view.BleView.ValueChanged += BtManager_ValueChanged;
            await _view.BleView.SubscribeForNotification(Guid.Parse(_chatServHandle), 
                                                         Guid.Parse(_charUuidRX));
            await _view.BleView.WriteByteAsync(Guid.Parse(_chatEnvHandle), 
                                               Guid.Parse(_charClientEvent), 
                                               _charClientEventConf);
            _mainTimer.Interval = _valueChangedTimeout;
            _mainTimer.AutoReset = false;
            _mainTimer.Elapsed += ConfigTimerFrameElapsedAsync;
            _mainTimer.Start();
        }
        private async Task HandleConnectionFlow()
        {
            // Malformed server info throws here, and OnConnect then disconnects.
            await ReadServerInfoAsync();
            _confReadCount = 0;
            // Attached before subscribing and writing the request, so notifications sent in reply
            // reach BtManager_ValueChanged.
            _view.BleView.ValueChanged += BtManager_ValueChanged;
            // A fresh stream for each connection, so bytes from an earlier attempt cannot come
            // before the new configuration.
            if (_valueBufferStream != null)
            {
                _valueBufferStream.Dispose();
                _valueBufferStream = null;
            }
            _valueBufferStream = new MemoryStream();
            await _view.BleView.SubscribeForNotification(Guid.Parse(_chatServHandle), Guid.Parse(_charUuidRX));
            // The request goes out only after the RX subscription, and reply bytes are appended to
            // _valueBufferStream as they arrive.
            await _view.BleView.WriteByteAsync(Guid.Parse(_chatEnvHandle), Guid.Parse(_charClientEvent), ConfPacketStart);
            // One-shot timer: each firing tries to parse what has arrived so far and re-arms
            // itself on failure.
            _mainTimer.Interval = _valueChangedTimeout;
            _mainTimer.AutoReset = false;
            _mainTimer.Elapsed += ConfigTimerFrameElapsedAsync;
            _mainTimer.Start();
        }
        /// <summary>
        /// Appends a notification's bytes to the buffer stream, first creating the stream with 1024
        /// bytes of initial capacity if there is none.
        /// </summary>
        private async void BleView_ReadConfiguration(object sender, BTValueChangedEventArgs e)
        {
            if (_valueBufferStream == null )
            {
                _valueBufferStream = new MemoryStream(ValueBufferLength);
            }

            _valueBufferStream.Write(e.Buffer, 0, e.Buffer.Length);

        }
        /// <summary>
        /// Reads the client-event characteristic again and again, appending each chunk, until the
        /// collected bytes end in '}', '$', '$', and then parses from the start. For example, a
        /// first chunk ending in '}' and a second chunk "$$" stop after the second read. A null
        /// read throws.
        /// </summary>
        private async Task<PTTConfigMessage> ReadConfig()
        {
            MemoryStream buffer = new MemoryStream();
            bool isEndOfMessage = false;
            
            do
            {
                var chunk = await _view.BleView.ReadValueAsync(Guid.Parse(_chatEnvHandle), Guid.Parse(_charClientEvent));
                if (chunk == null)
                {
                    throw new Exception("Failed to read configuration from device");
                }
                await buffer.WriteAsync(chunk, 0, chunk.Length);

                if (buffer.Length >= 3)
                {
                    buffer.Position = buffer.Length - 3;
                    isEndOfMessage = buffer.ReadByte() == '}' &&
                                     buffer.ReadByte() == '$' &&
                                     buffer.ReadByte() == '$';
                }
            }
            while (!isEndOfMessage);
            // Rewound so that FromJson reads from the first byte.
            buffer.Position = 0;
            return JSonMessage.FromJson<PTTConfigMessage>(buffer);
        }
        private async void ConfigTimerFrameElapsedAsync(object sender, ElapsedEventArgs e)
        {
            // Stopped and unhooked first, so a retry re-attaches exactly one handler.
            _mainTimer.Stop();
            _mainTimer.Elapsed -= ConfigTimerFrameElapsedAsync;

            // Copy of every byte received so far; it is null after a disconnect has dropped the
            // stream.
            byte[] buffer = _valueBufferStream?.ToArray();

            _configMessage = GetConfiguration(buffer);

            // No CONFIG message yet: another 500 ms wait while fewer than 20 retries have been
            // made; after the 20th retry the next failure throws.
            if (_configMessage == null)
            {
                if (_confReadCount < _maxConfReadRetries)
                {
                    _confReadCount++;
                    _mainTimer.Elapsed += ConfigTimerFrameElapsedAsync;
                    _mainTimer.Start();
                }
                else
                {
                    throw new Exception("Failed to read configuration.");

                }
            }
            else // acknowledge packet
            {
                // Once parsed, RX notifications are stopped, a CONFIG_ACK message is written to
                // TX, and the keep-alive phase begins.
                await _view.BleView.UnsubscribeForNotification(Guid.Parse(_charUuidRX));
                var toSend = new JSonMessage(MessageTypes.CONFIG_ACK);
                await _view.BleView.WriteStringAsync(Guid.Parse(_chatServHandle),
                                                    Guid.Parse(_charUuidTX),
                                                    toSend.ToJson());
                await HandleTimeOutAsync();

            }
        }
        /// <summary>
        /// Subscribes to keep-alive and server-event notifications and arms a 15 s one-shot
        /// timeout. Each keep-alive stops and restarts the timer, so 15 s without one ends the
        /// connection in Keepalive_ElapsedAsync.
        /// </summary>
        private async Task HandleTimeOutAsync()
        {
                await _view.BleView.SubscribeForNotification(Guid.Parse(_chatEnvHandle),
                                                             Guid.Parse(_charKeepAlive));
                await _view.BleView.SubscribeForNotification(Guid.Parse(_chatEnvHandle),
                                                             Guid.Parse(_charServerEvent));

                _mainTimer.Interval = _keepaliveTimeout;
                _mainTimer.AutoReset = false;
                _mainTimer.Elapsed += Keepalive_ElapsedAsync;
                _mainTimer.Start();
        }
        private async void Keepalive_ElapsedAsync(object sender, ElapsedEventArgs e)
        {
           // No keep-alive arrived within 15 s: full disconnect with view updates.
           _mainTimer.Stop();
            _mainTimer.Elapsed -= Keepalive_ElapsedAsync;

           await DisconnectAsync();
        }
        private void OnCharKeepAliveValueChanged(byte[] bytes)
        {
            // Stopped on every keep-alive and started again below, which restarts the full 15 s
            // countdown.
            _mainTimer.Stop();

            try
            {
                // The first keep-alive after connecting shows the stored configuration and the
                // device info read from server info.
                if (!_connected)
                {
                    //show configuration
                    _connected = true;
                    _view.SetConfigModel(_configMessage);

                    _view.ShowConnected();
                    _view.BTName        = _btDeviceName;
                    _view.Model      = _deviceModel;
                    _view.FwVersion  = _deviceFwVersion;
                    _view.Serial     = _deviceSerial;

                    SetViewStatus("Connected.");
                }
                //start timeout
                _mainTimer.Start();
                //show battery level
                var voltage = BitConverter.ToInt16(bytes, 0);
                _view.ShowBatteryLevel(CalcPercentage(CalcVoltage(voltage)));
            }
            catch (Exception ex)
            {
                throw new Exception($"Keepalive: Failed to obtain battery level ({ex.Message}).");
            }

        }
        /// <summary>
        /// Layout of the 11-byte value: bytes 0 and 1 must match _charServerInfoUuidButton, byte 2
        /// indexes _deviceModels, bytes 3 and 4 form "major.minor", and bytes 5 to 10 become the
        /// serial. For example, bytes 3 and 4 = 1, 12 give "1.12", and serial bytes 0A 1B ... give
        /// "0a-1b-..." in lowercase hex.
        /// </summary>
        private async Task ReadServerInfoAsync()
        {
            //read server info

            var buff = await _view.BleView.ReadValueAsync(
                                                  Guid.Parse(_chatEnvHandle),
                                                  Guid.Parse(_charServerInfo));

            //check length
            if (buff == null || buff.Length != 11)
            {
                throw new Exception("Wrong server info (not 11 bytes)");
            }

            //check if button
            if(buff[0] != _charServerInfoUuidButton[0] || 
               buff[1] != _charServerInfoUuidButton[1])
            {
                throw new Exception("Worng server info (button id)");
            }

            // parse bytes
            var modelId = buff[2];
            if(modelId >= _deviceModels.Length)
            {
                throw new Exception($"Wrong server info (Model = {modelId})");
            }
            _deviceModel = _deviceModels[modelId];
            
            _deviceFwVersion = buff[3].ToString() + "." + buff[4].ToString();

            StringBuilder sb = new StringBuilder();
            for(int i = 5; i < buff.Length; i++)
            {
                sb.AppendFormat("{0:x2}", buff[i]).Append('-');
            }
            // Removes the trailing '-'; there are always six serial bytes here, so the builder is
            // never empty.
            sb.Remove(sb.Length - 1, 1);
            _deviceSerial = sb.ToString();
        }
        /// <summary>
        /// Shows a fixed sample configuration as if connected, with no BLE traffic and no
        /// keep-alive timer.
        /// </summary>
        private void DummyConnect()
        {
            _configMessage = GetDummyModel();
            _btDeviceName = "Dummy-Device";
            _connected = true;
            _view.SetConfigModel(_configMessage);
            _view.ShowConnected();
            _view.BTName = _btDeviceName;
            SetViewStatus("Connected.");
        }
        /// <summary>
        /// The buffer only grows as notifications arrive; GetConfiguration later searches all of it
        /// for the start of the CONFIG message.
        /// </summary>
        private void OnCharUuidRXValueChanged(BTValueChangedEventArgs e)
        {
            //read packet
            //enlarge buffer
            if (_valueBufferStream == null )
            {
                _valueBufferStream = new MemoryStream(ValueBufferLength);
            }

            _valueBufferStream.Write(e.Buffer, 0, e.Buffer.Length);
        }
        /// <summary>
        /// Dispatches by characteristic: RX bytes go to the buffer, a keep-alive goes to the
        /// battery and timeout handler, and a server event of any value disconnects. Other
        /// characteristics are ignored.
        /// </summary>
        private async void BtManager_ValueChanged(object sender, BTValueChangedEventArgs e)
        {
            if(e.CharacteristicId == Guid.Parse(_charUuidRX))
            {
                OnCharUuidRXValueChanged(e);
            }
            else if (e.CharacteristicId == Guid.Parse(_charKeepAlive))
            {
                OnCharKeepAliveValueChanged(e.Buffer);
            }
            else if (e.CharacteristicId == Guid.Parse(_charServerEvent))
            {
                await DisconnectAsync();
                _view.ShowMessage("Device disconnection.");
            }
        }

        //---------------------------------------------------------------------------------------------------
        private async void OnDisconnect(object sender, EventArgs e)
        {
            await DisconnectAsync();
        }

        //---------------------------------------------------------------------------------------------------
        private async Task DisconnectAsync()
        {
            SetViewStatus("Disconnecting...", 0);
            _view.ShowDisconnecting();
            await DisconnectNoViewAsync();
            _view.ShowDisconnected();
            SetViewStatus("Disconnected.");
        }

        private async Task DisconnectNoViewAsync(bool unpair = true)
        {
            _view.BleView.Disconnected -= BtManager_Disconnected;
            // Looked up before the await. A device no longer in _devices is not unpaired.
            var btDevice = GetBTDeviceInfo(_view.BTSelectedId);
            // Handlers are detached and the timer is stopped before the await, so keep-alives and
            // timer firings during the disconnect reach no handler.
            _connected = false;
            _mainTimer.Stop();
            _view.BleView.ValueChanged     -= BtManager_ValueChanged;
            _mainTimer.Elapsed -= ConfigTimerFrameElapsedAsync;
            _mainTimer.Elapsed -= Keepalive_ElapsedAsync;

            // Disposed and set to null; the polling handler treats null as nothing received.
            if (_valueBufferStream != null)
            {
                _valueBufferStream.Dispose();
            }
            _valueBufferStream = null;

            await _view.BleView.DisconnectAsync();
            if (btDevice != null)
            {
                await _view.BleView.UnpairAsync(btDevice.Id);
            }

        }

        //---------------------------------------------------------------------------------------------------
        private void SetViewStatus(string status, int timeout = 2000)
        {
            _statusTimer.Stop();
            _view.Status = status;
            if (timeout == 0) return;
            _statusTimer.AutoReset = false;
            _statusTimer.Elapsed += StatusTimer_Elapsed;
            _statusTimer.Interval = timeout;
            _statusTimer.Start();
        }

        //---------------------------------------------------------------------------------------------------
        private void StatusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _statusTimer.Elapsed -= StatusTimer_Elapsed;
            _statusTimer.Stop();
            _view.Status = "Ready.";
        }

        private void OnBtManagerCompleted(object sender, EventArgs e)
        {
            DiscoveryStop();
        }

        /// <summary>
        /// Removes the device with the same id and redraws the list; unknown ids are ignored.
        /// </summary>
        private void OnBtManagerRemoved(object sender, BTDiscoveryEventArgs e)
        {
            lock(_devices)
            {
                var index  = _devices.FindIndex(d => { return e.BTDeviceInfo.Id == d.Id; });
                if (index >= 0)
                {
                    _devices.RemoveAt(index);
                    UpdateDevices();
                }
            }
        }

        private void OnBtManagerAdded(object sender, BTDiscoveryEventArgs e)
        {
            // Devices that are not paired, not connected and not connectable are never listed.
            if (!e.BTDeviceInfo.IsPaired &&
                !e.BTDeviceInfo.IsConnected &&
                !e.BTDeviceInfo.IsConnectable)
            {
                return;
            }
            lock(_devices)
            {
                _devices.Add(e.BTDeviceInfo);
                UpdateDevices();
            }
        }

        /// <summary>
        /// Works as remove-then-add, so an updated device moves to the end of the list, or drops
        /// out if it is no longer paired, connected or connectable.
        /// </summary>
        private void OnBtManagerUpdated(object sender, BTDiscoveryEventArgs e)
        {
            lock(_devices)
            {
                var index = _devices.FindIndex(d => { return e.BTDeviceInfo.Id == d.Id; });
                if (index >= 0)
                {
                    _devices.RemoveAt(index);
                }

                if (!e.BTDeviceInfo.IsPaired &&
                    !e.BTDeviceInfo.IsConnected &&
                    !e.BTDeviceInfo.IsConnectable)
                {
                    return;
                }
                _devices.Add(e.BTDeviceInfo);
                UpdateDevices();
            }
        }

        /// <summary>
        /// Rebuilds the whole view list from _devices; callers hold the lock on _devices.
        /// </summary>
        private void UpdateDevices()
        {
            _view.BTClearDevices();

            foreach (var device in _devices)
            {
                _view.BTAddDevice(device.Id, device.Name);
            }
        }

        //---------------------------------------------------------------------------------------------------
        private void OnDiscoverStop(object sender, EventArgs e)
        {
            DiscoveryStop();
        }

        //---------------------------------------------------------------------------------------------------
        private void DiscoveryStop()
        {
            _view.BleView.DiscoveryStop();

            _discovering         = false;
            _view.BleView.Added     -= OnBtManagerAdded;
            _view.BleView.Updated   -= OnBtManagerUpdated;
            _view.BleView.Removed   -= OnBtManagerRemoved;
            _view.BleView.Completed -= OnBtManagerCompleted;

            _view.ShowStoptDiscovering();
            
            SetViewStatus("Discovery stopped.");
        }

        /// <summary>
        /// Returns null when no listed device has the given id.
        /// </summary>
        private BTDeviceInfo GetBTDeviceInfo(string deviceId)
        {
            return _devices.FirstOrDefault(d => d.Id == deviceId);
        }

        /// <summary>
        /// Decodes the received bytes as ASCII, where each byte becomes one char, so the string
        /// index equals the byte offset. It finds the start of the CONFIG message and parses from
        /// there. For example, with 7 bytes of noise in front, index is 7 and the copy holds the
        /// message followed by 7 zero bytes.
        /// </summary>
        private PTTConfigMessage GetConfiguration(byte[] buffer)
        {
            if(buffer == null)
            {
                return null;
            }
            var index = Encoding.ASCII.GetString(buffer).IndexOf("{\"msg_type\":\"CONFIG\"");
            if(index == -1)
            {
                return null;
            }
            byte[] synch = new byte[buffer.Length];
            Array.Copy(buffer, index, synch, 0, buffer.Length - index);
            try
            {
                var m = JSonMessage.FromJson<PTTConfigMessage>(synch);
                if(m == null || m.MessageType != MessageTypes.CONFIG)
                {
                    return null;
                }
                return m;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converts the raw reading to a voltage; larger raw values give lower voltages. For
        /// example, raw 0 gives 4.36 * 0.6 = 2.616 V.
        /// </summary>
        private static double CalcVoltage(double rawValue)
        {
            return 4.36 * (0.6 - rawValue / 41260.0 * 2.4);
        }
        /// <summary>
        /// Clamps to 2.1–3.3 V, maps linearly and truncates. For example, 2.616 V gives (0.516 *
        /// 100) / 1.2 = 43, and anything at or above 3.3 V gives 100.
        /// </summary>
        private static int CalcPercentage(double voltage)
        {
            if (voltage > _batteryVoltMax)
            {
                voltage = _batteryVoltMax;
            }
            if (voltage < _batteryVoltMin)
            {
                voltage = _batteryVoltMin;
            }
                return (int)(((voltage - _batteryVoltMin) * 100.0) /
                          (_batteryVoltMax - _batteryVoltMin));

        }

        /// <summary>
        /// Fixed sample model with five triggers, used only by DummyConnect.
        /// </summary>
        private PTTConfigMessage GetDummyModel()
        {
            PTTConfigMessage model = new PTTConfigMessage()
            {
                Params = new PTTParams()
                {
                    Mode = Modes.ECHO,
                    Mac = "66:55:44:33:22:11",
                    Nicknames = new List<string>() { "BT-1", "BT-2", "BT-3" },
                    Triggers = new List<Trigger>()
                    {
                        new Trigger()
                        {
                      ButtonState = ButtonStates.Long,
            Action = Actions.KeyPress,
            Duration = 5,
            State = States.Unknown,
            Event = Events.Unknown
                        },
                        new Trigger()
                        {
                            ButtonState = ButtonStates.Unknown,
            Action = Actions.KeyPress,
            Duration = 0,
            State = States.Idle,
            Event = Events.Keepalive
                        },
                        new Trigger()
                        {
                            ButtonState = ButtonStates.Unknown,
            Action = Actions.CloseBT,
            Duration = 0,
            State = States.Idle,
            Event = Events.BatteryLow
                        },
                        new Trigger()
                        {
                            ButtonState = ButtonStates.Short,
            Action = Actions.KeyPress,
            Duration = 5,
            State = States.Idle,
            Event = Events.BtConnected
                        },
                        new Trigger()
                        {
                            ButtonState = ButtonStates.Long,
            Action = Actions.KeyPress,
            Duration = 5,
            State = States.Idle,
            Event = Events.BtDisconnected
                        }
                    }
                }
            };

            return model;
        }
    }
}
