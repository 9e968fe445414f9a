using System;

namespace com.lanmeno.telvonia.Views.Interfaces.RGBPanel
{
    /// <summary>
    /// Window of the RGB panel tool: one colour per channel, as (R, G, B), and the firmware
    /// version of the connected panel.
    /// </summary>
    public interface IRGBPanelView : IConfigAppView
    {
        int NumOfChannels { get; set; }

        void SetColor(int channel, Tuple<byte, byte, byte> color);
        Tuple<byte, byte, byte> GetColor(int channel);
        void SetFirmware(string firmware);
    }
}
