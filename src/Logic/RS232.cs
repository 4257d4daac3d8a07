/*
 * Exchanges frames of the form STX, id, length, payload, checksum, ETX over a serial port. Connect
 * opens the port and starts a background thread. The port's receive callback copies the pending
 * bytes into a blocking queue, and the thread appends each chunk to a reassembly buffer and cuts
 * complete frames out of it. Each valid frame cancels the response timer for its id and is passed
 * to DataReceived, while Send writes a frame and starts that timer. Disconnect closes the port,
 * drops the timers and interrupts the thread.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using static MediaConverterPCApp.Logic.RS232;

namespace MediaConverterPCApp.Logic
{
    public class RS232 : Port, IPort
    {
        private Stopwatch stopwatch;
        private SerialPort serialPort;
        /// <summary>
        /// Bytes not yet forming a complete frame; after Connect resets it, only the processing
        /// thread changes it.
        /// </summary>
        private byte[] receivedData;
        /// <summary>
        /// Hands chunks from the serial callback thread to the processing thread in arrival order.
        /// </summary>
        private BlockingCollection<byte[]> messageQueue;
        private Thread processingThread;
        private EventHandler<DataEventArgs> dataReceived;
        private string portName;

        public EventHandler<DataEventArgs> DataReceived
        {
            get => dataReceived;
            set => OnPropertyChanged(ref dataReceived, value);
        }

        public bool IsConnected => serialPort.IsOpen;

        public string PortName => portName;

        public event EventHandler TransmittingFailed;

        public RS232(string portName) : base()
        {
            stopwatch = new Stopwatch();
            serialPort = new SerialPort(portName);
            this.portName = portName;
            // A write blocked for over a second throws TimeoutException out of Send or the Read
            // methods.
            serialPort.WriteTimeout = 1000;
            messageQueue = new BlockingCollection<byte[]>(new ConcurrentQueue<byte[]>());
            InvokePropertyChanged(nameof(IsConnected));
        }

        public void Connect(BaudRate baudRate)
        {
            try
            {
                receivedData = new byte[0];
                messageQueue.Clear();
                serialPort.BaudRate = (int)baudRate;
                // The read buffer size can only be changed while the port is closed, so it is set
                // before Open.
                serialPort.ReadBufferSize = 16384;
                serialPort.Open();
                // Stale bytes in the driver buffers are dropped before the receive handler is
                // attached.
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
                serialPort.DataReceived += SerialPort_DataReceived;
                stopwatch.Start();
                InvokePropertyChanged(nameof(IsConnected));
                // A background thread, so it does not keep the process alive if Disconnect is
                // never called.
                processingThread = new Thread(ProcessMessageQueue);
                processingThread.IsBackground = true;
                processingThread.Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ProcessMessageQueue()
        {
            while (true)
            {
                try
                {
                    // Blocks until a chunk is queued; Disconnect interrupts the thread while it
                    // waits here.
                    byte[] message = messageQueue.Take();

                    if (stopwatch.ElapsedMilliseconds > 500)
                    {
                        receivedData = new byte[0];
                    }
                    stopwatch.Restart();

                    // Chunks arriving more than 500 ms after the previous chunk drop any buffered
                    // partial frame first.
                    receivedData = receivedData.Concat(message).ToArray();
                    // Fewer than four bytes cannot hold STX, id, length and checksum. Each pass
                    // either consumes one frame and loops, or keeps an incomplete tail and stops.
                    while (receivedData.Length >= 4)
                    {
                        if (ExtractMessages(receivedData, out byte[] rest))
                        {
                            receivedData = rest;
                        }
                        else
                        {
                            receivedData = rest;
                            break;
                        }
                    }
                }
                catch (ThreadInterruptedException)
                {
                    // Disconnect ends this thread.
                    return;
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Runs on the serial port's event thread, so it only copies the pending bytes and queues
        /// them, leaving parsing to the processing thread.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (!serialPort.IsOpen)
            {
                return;
            }

            byte[] data;
            try
            {
                int bytesToRead = serialPort.BytesToRead;
                if (bytesToRead < 1)
                {
                    return;
                }

                data = new byte[bytesToRead];
                serialPort.Read(data, 0, bytesToRead);
            }
            catch (InvalidOperationException)
            {
                // The port was closed after the check above.
                return;
            }
            messageQueue.Add(data);
        }

        /// <summary>
        /// Cuts at most one frame out of input. It returns true with rest holding the bytes after
        /// the checksum, or false with rest holding what must be kept: nothing, or the tail from
        /// STX on. Bytes before the first STX are always dropped.
        /// </summary>
        private bool ExtractMessages(byte[] input, out byte[] rest)
        {
            int start = 0;
            bool foundStart = false;
            int stop = 0;

            try
            {

                for (int i = 0; i < input.Length; i++)
                {
                    if (input[i] == Frame.STX)
                    {
                        start = i;
                        foundStart = true;
                        break;
                    }
                }

                if (!foundStart)
                {
                    rest = new byte[0];
                    return false;
                }

                // With STX among the last two bytes the length has not arrived yet: keep from STX
                // onward.
                if (start + 2 >= input.Length)
                {
                    rest = input.SubArray(start, input.Length - start);
                    return false;
                }
                byte length = input[start + 2];
                // stop is the checksum's index, because STX, id and length take three bytes: for
                // 02 05 02 AA BB 6C 03 the payload sits at 3 and 4 and the checksum at 5. The
                // trailing ETX is not required; it stays at the head of rest and the next STX
                // search skips it.
                stop = start + length + 3;
                if (stop < input.Length)
                {
                    // length + 4 bytes run from STX through the checksum.
                    Frame frame = new Frame(input.SubArray(start, length + 4));
                    // A frame whose checksum does not match is skipped.
                    if (frame.CheckSum == input[stop])
                    {
                        ProcessFrame(frame);
                    }
                    rest = input.SubArray(stop + 1, input.Length - stop - 1);
                    return true;
                }
                else
                {
                    rest = input.SubArray(start, input.Length - start);
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception, including one thrown by a DataReceived handler inside
                // ProcessFrame, discards the whole buffer.
                rest = new byte[0];
                return false;
            }
        }

        private void ProcessFrame(Frame frame)
        {
            // A reply cancels the pending timeout for its id, so ResponseTimeout is raised only
            // for ids that got no valid frame in time. Handlers run on the processing thread.
            RemoveTimer(frame.ID);
            DataReceived?.Invoke(this,
                new DataEventArgs(frame.ID, frame.Data));
        }

        public void StartChannel(int id)
        {
            throw new NotImplementedException();
        }

        public void Send(byte id, byte[] data)
        {
            Frame frame = new Frame(id, data);
            byte[] bytes = frame.GetBytes();
            serialPort.Write(bytes, 0, bytes.Length);
            // The timer starts only after the write returns; if the write throws, no timeout is
            // tracked for this id.
            AddTimer(id);
        }

        public void Disconnect()
        {
            if (serialPort.IsOpen)
            {
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();
            }
            messageQueue.Clear();
            serialPort.DataReceived -= SerialPort_DataReceived;
            serialPort.Close();
            // Pending requests are dropped without raising ResponseTimeout.
            ClearTimers();
            // Ends the processing loop through ThreadInterruptedException; the thread is null if
            // Connect never ran.
            processingThread?.Interrupt();
            stopwatch.Stop();
            InvokePropertyChanged(nameof(IsConnected));
        }

        public void ReadSN()
        {
            // Unlike Send, these requests start no response timer, so a missing reply is never
            // reported.
            Frame frame = new Frame(MessageID.ReadSN, new byte[0]);
            byte[] bytes = frame.GetBytes();
            serialPort.Write(bytes, 0, bytes.Length);
        }
        public void ReadHW()
        {
            Frame frame = new Frame(MessageID.ReadHwInfo, new byte[0]);
            byte[] bytes = frame.GetBytes();
            serialPort.Write(bytes, 0, bytes.Length);
        }
        public void ReadSW()
        {
            Frame frame = new Frame(MessageID.ReadSwInfo, new byte[0]);
            byte[] bytes = frame.GetBytes();
            serialPort.Write(bytes, 0, bytes.Length);
        }
        public void ReadStatus()
        {
            Frame frame = new Frame(MessageID.ReadStatus, new byte[0]);
            byte[] bytes = frame.GetBytes();
            serialPort.Write(bytes, 0, bytes.Length);
        }

        public override string ToString()
        {
            return PortName;
        }

        public void SetIDs(uint rx, uint tx)
        {
            throw new NotImplementedException();
        }

        public class Frame
        {
            public const byte STX = 0x02;
            public const byte ETX = 0x03;

            byte id;
            byte[] data;

            public byte Length => (byte)Data.Length;
            public byte ID { get => id; set => id = value; }
            public byte[] Data { get => data; set => data = value; }
            /// <summary>
            /// The sum of id, length and payload is truncated to one byte: id 0x05, length 2 and
            /// payload AA BB give 5 + 2 + 170 + 187 = 364, stored as 0x6C.
            /// </summary>
            public byte CheckSum => (byte)(ID + Length + Data.Sum(b => b));

            /// <summary>
            /// Expects the buffer to start at STX; neither the checksum nor ETX is read, the caller
            /// checks the checksum.
            /// </summary>
            public Frame(byte[] data)
            {
                int ptr = 0;
                ptr++;
                ID = data[ptr++];
                byte len = data[ptr++];

                Data = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    Data[i] = data[ptr++];
                }
            }

            public Frame(byte id, byte[] data)
            {
                ID = id;
                Data = data;
            }
            public byte[] GetBytes()
            {
                int ptr = 0;
                // Payload plus five bytes: STX, id, length, checksum and ETX.
                byte[] buff = new byte[Data.Length + 5];
                buff[ptr++] = STX;
                buff[ptr++] = ID;
                buff[ptr++] = Length;

                foreach (var item in Data)
                {
                    buff[ptr++] = item;
                }
                buff[ptr++] = CheckSum;
                buff[ptr++] = ETX;

                return buff;
            }

            public override string ToString()
            {
                return string.Format("L:{0},ID:0x{1:X2},DATA:{2},CS:0x{3:X2}", Length, ID, string.Join(",", Data), CheckSum);
            }
        }
    }
}
