/*
 * Contract for a disposable serial port: open and close it, read and write byte buffers, and learn
 * of incoming data through DataReceived.
 */
using System;

namespace com.lanmeno.telvonia.IO.Interfaces.SerialPort
{
    public interface ISerialDevice : IDisposable
    {
        // Events
        event EventHandler DataReceived;

        // Methods
        void Open();
        void Close();
        int Read(byte[] buffer, int offset, int count);
        int Read(byte[] buffer);
        /// <summary>
        /// Both Write overloads default the timeout parameter to zero, so callers may omit it.
        /// </summary>
        void Write(byte[] buffer, int offset, int count, int dataReceivedTimeoutMs = 0);
        void Write(byte[] buffer, int dataReceivedTimeoutMs = 0);

        // Properties
        string PortName { get; set; }
        int BytesToRead { get; }
    }
}
