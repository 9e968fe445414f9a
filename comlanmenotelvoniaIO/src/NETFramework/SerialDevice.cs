using System;
using System.Diagnostics;
using System.Threading;
using com.lanmeno.telvonia.IO.Interfaces.SerialPort;

namespace com.lanmeno.telvonia.IO.NETFramework
{
    /// <summary>
    /// ISerialDevice over System.IO.Ports.SerialPort at 115200 baud, 8 data bits, no parity and
    /// one stop bit. A read that gets no byte within the read timeout throws TimeoutException.
    /// </summary>
    public class SerialDevice : ISerialDevice
    {
        private const int BaudRate = 115200;
        private const int TimeoutMs = 3000;

        private readonly System.IO.Ports.SerialPort _port = new System.IO.Ports.SerialPort
        {
            BaudRate = BaudRate,
            DataBits = 8,
            Parity = System.IO.Ports.Parity.None,
            StopBits = System.IO.Ports.StopBits.One,
            ReadTimeout = TimeoutMs,
            WriteTimeout = TimeoutMs
        };

        public event EventHandler DataReceived;

        public SerialDevice()
        {
            _port.DataReceived += (sender, e) => DataReceived?.Invoke(this, EventArgs.Empty);
        }

        public string PortName
        {
            get => _port.PortName;
            set => _port.PortName = value;
        }

        public int BytesToRead => _port.BytesToRead;

        /// <summary>
        /// Bytes left over from an earlier exchange are dropped, so the first read sees the reply
        /// to the first write.
        /// </summary>
        public void Open()
        {
            _port.Open();
            _port.DiscardInBuffer();
        }

        public void Close()
        {
            _port.Close();
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            return _port.Read(buffer, offset, count);
        }

        public int Read(byte[] buffer)
        {
            return Read(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// With a positive dataReceivedTimeoutMs the call returns once the first byte of the reply
        /// has arrived or that time has passed.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count, int dataReceivedTimeoutMs = 0)
        {
            _port.Write(buffer, offset, count);

            var watch = Stopwatch.StartNew();
            while (_port.BytesToRead == 0 && watch.ElapsedMilliseconds < dataReceivedTimeoutMs)
            {
                Thread.Sleep(1);
            }
        }

        public void Write(byte[] buffer, int dataReceivedTimeoutMs = 0)
        {
            Write(buffer, 0, buffer.Length, dataReceivedTimeoutMs);
        }

        public void Dispose()
        {
            _port.Dispose();
        }
    }
}
