/*
 * Presents an audio diode device's settings in a view and moves them between the view, a settings
 * model and a device on a serial port. The constructor wires view events to the connect,
 * disconnect, save and password handlers. Connecting reads the firmware and a hardware
 * configuration code that decides which settings panel the view shows, then reads the stored
 * settings bytes from the device and copies them into the view. CopyViewToModel and
 * CopyModelToView translate between view and model, shifting MST and SST by one, and ValidateView
 * checks that quiet and warning times stay below their open times. One attempt counter is shared
 * by the connect-with-password and change-password flows.
 */
using System;
using System.Text;
using com.lanmeno.telvonia.ConfigModels.AudioDiode;
using com.lanmeno.telvonia.Views.Interfaces.AudioDiode;

namespace com.lanmeno.telvonia.Presenters.AudioDiodeConfig
{
    public class AudioDiodeConfigPresenter : ConfigAppPresenter<IAudioDiodeConfigView, AudioDiodeConfigModel>
    {
        /// <summary>
        /// Number of failed password tries at which the presenter gives up; it applies to both the
        /// connect and change-password flows.
        /// </summary>
        const int MaxPasswordAttempts = 3;

        /// <summary>
        /// Counts password attempts since the last success; it goes back to 0 only after a
        /// successful connect or password change.
        /// </summary>
        private int _passwordAttempts = 0;

        public AudioDiodeConfigPresenter(IAudioDiodeConfigView view) : base(view)
        {
            // The mic panel is shown until a connect reports the hardware configuration, which may
            // switch to the audio panel or hide the settings.
            view.ShowMicSettings();

            View.ConnectEvent   += (s, e) => { Connect(false); };
            View.DisconnectEvent += (s, e) => { Disconnect(); };

            View.SaveToDeviceEvent += OnSaveToDevice;
            // Loading from the device runs the same Connect(false) as connecting, so a load
            // re-reads firmware, hardware configuration and settings without asking for a
            // password.
            View.LoadFromDeviceEvent += (s, e) => { Connect(false); };
            View.ViewModified += (s, e) =>
            {
                // Whenever the view changes, the audio diode settings are disabled while SAO is
                // set and enabled otherwise.
                view.AudioDiodeSettingsEnabled(!view.SAO);
            };

            View.ChangePasswordEvent  += View_EventChangePassword;
        }

        protected override void CopyModelToView(AudioDiodeConfigModel model, IAudioDiodeConfigView view)
        {
            base.CopyModelToView(model, view);

            view.T = model.T;
            view.Qt = model.Qt;
            view.Wt = model.Wt;
            view.T1 = model.T1;
            view.Qt1 = model.Qt1;
            view.Wt1 = model.Wt1;
            view.N = model.N;
            view.N1 = model.N1;
            view.M2S = model.M2S;
            // The view holds MST and SST one lower than the model; for example the default model
            // MST of 3 appears in the view as 2, and CopyViewToModel adds the 1 back.
            view.MST = (byte) (model.MST - 1);
            view.SRF = model.SRF;
            view.SAO = model.SAO;
            // Only EnumOpMode.One shows as normal mode; any other model mode shows as not normal.
            view.OpModeNormal = model.OpMode == AudioDiodeConfigModel.EnumOpMode.One;
            view.Volume = model.Volume;
            view.SST = (byte) (model.SST - 1);
        }

        protected override AudioDiodeConfigModel CopyViewToModel(IAudioDiodeConfigView view)
        {
            var model = base.CopyViewToModel(view);

            // The input interface text is matched case-insensitively: "usb" or "analog" pick those
            // types, and any other text, including the empty text set for an unknown hardware
            // configuration, falls back to Digital.
            AudioDiodeConfigModel.EnumInterfaceType inType = AudioDiodeConfigModel.EnumInterfaceType.Digital;
            if (view.InputIf.ToLower() == "usb")
            {
                inType = AudioDiodeConfigModel.EnumInterfaceType.Usb;
            }
            if (view.InputIf.ToLower() == "analog")
            {
                inType = AudioDiodeConfigModel.EnumInterfaceType.Analog;
            }

            model.InputIf     = inType;
            // The output interface is not read from the view; it is always written as Analog.
            model.OutputIf    = AudioDiodeConfigModel.EnumInterfaceType.Analog;
            model.MicSupport  = view.MicSupport;
            model.T           = view.T;
            model.Qt          = view.Qt;
            model.Wt          = view.Wt;
            model.T1          = view.T1;
            model.Qt1         = view.Qt1;
            model.Wt1         = view.Wt1;
            model.N           = view.N;
            model.N1          = view.N1;
            model.M2S         = view.M2S;
            model.MST         = (byte) (view.MST + 1);
            model.SRF         = view.SRF;
            model.SAO         = view.SAO;
            // Unchecking normal mode stores EnumOpMode.Two, the reverse of the mapping in
            // CopyModelToView.
            model.OpMode      = view.OpModeNormal
                ? AudioDiodeConfigModel.EnumOpMode.One
                : AudioDiodeConfigModel.EnumOpMode.Two;

            model.Volume      = view.Volume;
            // Adding 1 undoes the offset applied in CopyModelToView, so a view SST of 2 is stored
            // as 3.
            model.SST         = (byte) (view.SST + 1);

            return model;
        }

        protected override AudioDiodeConfigModel GetDefaultModel()
        {
            // Starts from the base defaults and overrides the device fields; open times of 600
            // exceed their quiet and warning times of 60, so a default model passes ValidateView.
            var m = base.GetDefaultModel();

            m.T          = 600;
            m.Qt         = 60;
            m.Wt         = 60;
            m.T1         = 600;
            m.Qt1        = 60;
            m.Wt1        = 60;
            m.N          = 4;
            m.N1         = 4;
            m.M2S        = true;
            m.MST        = 3;
            m.SRF        = false;
            m.SAO        = false;
            m.OpMode     = AudioDiodeConfigModel.EnumOpMode.One;
            m.Volume     = 3;
            m.SST        = 3;

            return m;
        }

        /// <summary>
        /// Maps the hardware configuration code reported with the firmware to view state: codes 0
        /// and 1 show the audio panel without mic support, 2 and 3 show the mic panel with mic
        /// support, and 4 and 5 mark audio as always open and hide the settings. Within each pair
        /// the even code selects USB input and the odd code Analog; for example code 3 sets mic
        /// support, Analog input and the mic panel.
        /// </summary>
        private void SetViewHWConfig(int resConfig)
        {
            switch (resConfig)
            {
                case 0:
                    View.AudioAlwaysOpen = false;
                    View.MicSupport = false;
                    View.InputIf = "USB";
                    View.ShowAudioSettings();
                    break;
                case 1:
                    View.AudioAlwaysOpen = false;
                    View.MicSupport = false;
                    View.InputIf = "Analog";
                    View.ShowAudioSettings();
                    break;
                case 2:
                    View.AudioAlwaysOpen = false;
                    View.MicSupport = true;
                    View.InputIf = "USB";
                    View.ShowMicSettings();
                    break;
                case 3:
                    View.AudioAlwaysOpen = false;
                    View.MicSupport = true;
                    View.InputIf = "Analog";
                    View.ShowMicSettings();
                    break;
                case 4:
                    View.AudioAlwaysOpen = true;
                    View.MicSupport = false;
                    View.InputIf = "USB";
                    View.HideAudioSettings();
                    break;
                case 5:
                    View.AudioAlwaysOpen = true;
                    View.MicSupport = false;
                    View.InputIf = "Analog";
                    View.HideAudioSettings();
                    break;
                default:
                    // An unknown code still sets the view to always open with no input interface
                    // before throwing; Connect catches the exception and reports it as a
                    // connection failure.
                    View.AudioAlwaysOpen = true;
                    View.MicSupport = false;
                    View.InputIf = "";
                    throw new Exception(string.Format("Illegal hardware configuration reported by device ({0})", resConfig));
            }
        }

        /// <summary>
        /// Reads the raw settings bytes at the given address through the view and parses them into
        /// a new model; any exception from the read or the parse reaches the caller.
        /// </summary>
        private AudioDiodeConfigModel GetConfigFromDevice(string portName, uint address)
        {
            var model = new AudioDiodeConfigModel();
            model.FromByteArray(View.GetConfigFromDevice(portName, address));

            return model;
        }

        protected override bool ValidateView()
        {
            // All four rules are checked so the dialog lists every problem at once; each open time
            // must be strictly greater than its quiet and warning time, so T of 600 with Qt of 600
            // fails while Qt of 599 passes.
            var errors = new StringBuilder();

            if (View.Qt >= View.T)
            {
                errors.Append("- Quiet Time must be smaller than Open Time.").AppendLine();
            }
            if (View.Wt >= View.T)
            {
                errors.Append("- Warning Time must be smaller than Open Time").AppendLine();
            }
            if (View.Qt1 >= View.T1)
            {
                errors.Append("- Mic Quiet Time must be smaller than Mic Open Time.").AppendLine();
            }
            if (View.Wt1 >= View.T1)
            {
                errors.Append("- Mic Warning Time must be smaller than Mic Open Time.").AppendLine();
            }

            if (errors.Length == 0)
                return true;

            // The heading is inserted in front only once errors exist, so the empty check above
            // sees just the rule messages.
            errors.Insert(0, "Please fix the folloiwng issues:" + Environment.NewLine + Environment.NewLine);
            View.ShowErrorDialog(errors.ToString(), "Validation errors.");

            return false;
        }

        private void View_EventChangePassword(object sender, EventArgs e)
        {
            // Cancelling returns before the attempt counter changes; otherwise the pair's Item1
            // and Item2 go to the device in that order.
            var pass = View.ShowChangePassword();

            if (pass == null) // user cancelled
                return;

            // The attempt is counted before the device call, so an exception also uses up a try,
            // and the catch below neither resets the counter nor disconnects.
            ++_passwordAttempts;
            try
            {
                bool res;

                // The DummyCOM port has no device behind it, so a password change on it always
                // counts as a failed attempt.
                if (View.SelectedSerialPort == "DummyCOM")
                {
                    res = false;
                }
                else
                {
                    res = View.ChangePassword(View.SelectedSerialPort, pass.Item1, pass.Item2);
                }

                if (res)
                {
                    View.ShowInfoDialog("Password changed successfully.", "Change password");
                    _passwordAttempts = 0;
                }
                else
                {
                    // The failure that brings the shared counter to MaxPasswordAttempts
                    // disconnects; earlier failures only show an error.
                    if (_passwordAttempts == MaxPasswordAttempts)
                    {
                        View.ShowErrorDialog("Number of attempts to change password excedded. Disconnecting.",
                            "Change password");
                        Disconnect();
                    }
                    else
                    {
                        View.ShowErrorDialog("Failed to change password.", "Change password");
                    }
                }
            }
            catch (Exception ex)
            {
                View.ShowErrorDialog("Failed to change password, error: " + ex.Message, "Change password error");
                return;
            }
        }

        protected override void OnSerialPortRefresh(object sender, EventArgs e)
        {
            base.OnSerialPortRefresh(sender, e);
            // Refreshing the serial port list always disconnects, whether or not the selected port
            // is still listed.
            Disconnect();
        }

        private void OnSaveToDevice(object sender, EventArgs e)
        {
            // Settings are saved at the same address Connect reads them from.
            SaveToDevice(0x0800F000);
        }

        /// <summary>
        /// Connects to the selected port and loads its settings into the view, optionally unlocking
        /// the device with a password first. Nothing happens unless SavePendingChanges returns
        /// true, and any exception during the exchange is shown as a connection error instead of
        /// escaping.
        /// </summary>
        private void Connect(bool withPassword)
        {
            if (string.IsNullOrEmpty(View.SelectedSerialPort))
            {
                View.ShowWarningDialog("Please select a serial port.");
                return;
            }

            // Preserve pending changes if exist - otherwise the copyies may overrite it - need to close the Conifguration window if frozen!
            if (SavePendingChanges())
            {
                // Connect
                try
                {
                    string pwd = null;

                    if (withPassword)
                    {
                        // With a password, the prompt comes before any device access, and a
                        // cancelled prompt (null) aborts the connect.
                        pwd = View.ShowEnterPassword();

                        if (pwd == null)
                            return;
                    }

                    AudioDiodeConfigModel modelDevice;

                    if (View.SelectedSerialPort == "DummyCOM")
                    {
                        // DummyCOM uses fixed in-memory settings, a fixed firmware string and
                        // hardware configuration 5 (Analog input, audio always open, settings
                        // hidden) without touching a port.
                        modelDevice = GetDummyModel();
                        View.Firmware = "10:11:12:19";
                        SetViewHWConfig(5); // DUMMY COM, AO
                    }
                    else
                    {
                        if (withPassword)
                        {
                            // A rejected password on the attempt that reaches MaxPasswordAttempts
                            // ends the whole process with exit code 1; earlier rejections return
                            // without reading the device.
                            ++_passwordAttempts;
                            if (!View.SetPassword(View.SelectedSerialPort, pwd))
                            {
                                if (_passwordAttempts == MaxPasswordAttempts)
                                {
                                    View.ShowErrorDialog("Number of attempts to enter password exceeded." + Environment.NewLine + "Program will close.", "Password error");
                                    Environment.Exit(1);
                                }
                                else
                                {
                                    View.ShowErrorDialog("Password does not macth!", "Password error");
                                    return;
                                }
                            }
                        }

                        // FW
                        (string, int) fw = View.GetFw(View.SelectedSerialPort);
                        // GetFw returns the firmware text and the hardware configuration code; the
                        // code is applied before the settings are read, and an unknown code throws
                        // into the catch below so no settings are loaded.
                        View.Firmware = fw.Item1;
                        SetViewHWConfig(fw.Item2);

                        uint address = 0x0800F000; // config program data
                        modelDevice = GetConfigFromDevice(View.SelectedSerialPort, address);
                    }

                    // After loading, the view is marked unmodified and detached from any file
                    // name, since its contents now come from the device, and the attempt counter
                    // is cleared.
                    CopyModelToView(modelDevice, View);
                    ViewIsModified = false;
                    View.FileName = "";
                    SetViewFileState(string.Empty);
                    SetViewStatus("Connected", 2000);
                    View.ShowConnected();
                    _passwordAttempts = 0;
                }
                catch (Exception ex)
                {
                    View.ShowErrorDialog("Failed to connect to device on " + View.SelectedSerialPort + ", error: " +
                                         ex.Message);
                }
            }
        }

        private AudioDiodeConfigModel GetDummyModel()
        {
            return new AudioDiodeConfigModel
            {
                MicSupport = true,
                T = 500,
                Qt = 50,
                Wt = 40,
                T1 = 500,
                Qt1 = 50,
            };
        }
    }
}
