using System;

namespace com.lanmeno.telvonia.Views.Interfaces.AudioDiode
{
    /// <summary>
    /// Window of the audio isolator tool: the settings fields, the hardware variant panels and the
    /// device's password and configuration access.
    /// </summary>
    public interface IAudioDiodeConfigView : IConfigAppView
    {
        ushort T { get; set; }
        ushort Qt { get; set; }
        ushort Wt { get; set; }
        ushort T1 { get; set; }
        ushort Qt1 { get; set; }
        ushort Wt1 { get; set; }
        byte N { get; set; }
        byte N1 { get; set; }
        bool M2S { get; set; }
        byte MST { get; set; }
        bool SRF { get; set; }
        bool SAO { get; set; }
        bool OpModeNormal { get; set; }
        byte Volume { get; set; }
        byte SST { get; set; }
        string InputIf { get; set; }
        bool MicSupport { get; set; }
        bool AudioAlwaysOpen { set; }
        string Firmware { set; }

        void ShowAudioSettings();
        void ShowMicSettings();
        void HideAudioSettings();
        void AudioDiodeSettingsEnabled(bool enabled);

        /// <summary>
        /// Returns the old and the new password, or null when the user cancels.
        /// </summary>
        Tuple<string, string> ShowChangePassword();

        /// <summary>
        /// Returns the entered password, or null when the user cancels.
        /// </summary>
        string ShowEnterPassword();

        bool SetPassword(string portName, string password);
        bool ChangePassword(string portName, string oldPassword, string newPassword);
        byte[] GetConfigFromDevice(string portName, uint address);
    }
}
