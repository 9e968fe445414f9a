using com.lanmeno.telvonia.ConfigModels.FlatCable;
using System;

namespace com.lanmeno.telvonia.Views.Interfaces.FlatCable
{
    /// <summary>
    /// Window of the cable module tool: the record being edited, the record on the device, and
    /// the device's open, read, write and clear operations.
    /// </summary>
    public interface IFlatCableOfflineConfigView : IConfigAppView
    {
        event EventHandler EventCopyEditorToDevice;
        event EventHandler EventCopyDeviceToEditor;
        event EventHandler EventEraseDeviceData;
        event EventHandler EventViewClosed;

        FlatCableConfigModel ModelEditor { get; set; }

        /// <summary>
        /// Null while the device holds no valid record.
        /// </summary>
        FlatCableConfigModel ModelDevice { get; set; }

        bool TryOpen(out string error);
        void CloseDevice();
        bool TryCheckDeviceDataAvailability(out bool dataAvailable, out string error);
        bool TryReadModelFromDevice(out byte[] data, out byte checksum, out string error);
        bool TryWriteModelToDevice(FlatCableConfigModel model, out string error);
        bool TryClearDeviceData(out string error);
        byte CalcDeviceChecksum(byte[] data);
    }
}
