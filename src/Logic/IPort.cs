using System;
using System.IO.Ports;

namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// COM port interface
    /// </summary>
    public interface IPort
    {
        /// <summary>
        /// Event: transmitting failed.
        /// </summary>
        event EventHandler TransmittingFailed;

        /// <summary>
        /// Event: data recieved.
        /// Usable during software CRC mode only.
        /// </summary>
        EventHandler<DataEventArgs> DataReceived { get; set; }

        /// <summary>
        /// The com port connection status.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// The name of connected port
        /// </summary>
        string PortName { get; }

        /// <summary>
        /// Connect to port.
        /// </summary>
        /// <param name="baudRate"></param>
        void Connect(BaudRate baudRate);

        /// <summary>
        /// Disconnect from port.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Start communication with devce on channel.
        /// </summary>
        /// <param name="id">Channel number.</param>
        void StartChannel(int id);

        /// <summary>
        /// Send data to device on channel.
        /// </summary>
        /// <param name="id">Channel number.</param>
        /// <param name="data">Message</param>
        /// <exception cref="InvalidOperationException">Port is not open or </exception>
        void Send(byte id, byte[] data);

        /// <summary>
        /// Read device serial number.
        /// </summary>
        void ReadSN();

        /// <summary>
        /// Read device hardware version.
        /// </summary>
        void ReadHW();

        /// <summary>
        /// Read device software version.
        /// </summary>
        void ReadSW();

        /// <summary>
        /// Read device status.
        /// </summary>
        void ReadStatus();
    }
}
