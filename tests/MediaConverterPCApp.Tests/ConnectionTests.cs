/*
 * Tests drive RS232 and Connector against a socat serial pair, with the test writing the device's
 * bytes on the far end and reading back what the app sent. Each connection test connects through
 * the Connect helper, hooks the port's DataReceived or ResponseTimeout event and calls Disconnect
 * at its end, so the port is closed before the pair is disposed. Replies are built with
 * RS232.Frame, so they use the framing the app's parser checks. Several asserts rest on timing:
 * the 500 ms gap rule for partial frames and the reply timeout.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediaConverterPCApp.Logic;
using Xunit;

namespace MediaConverterPCApp.Tests
{
    /// <summary>
    /// The window's jobs over a virtual serial pair: connect, request and reply, reply timeout,
    /// disconnect and the device information reads.
    /// </summary>
    public class ConnectionTests
    {
        /// <summary>
        /// Connects the way ConnectButton_Click does.
        /// </summary>
        private static Connector Connect(SerialPair pair, out RS232 port)
        {
            // The port is handed out so a test can hook its events after connecting, and the
            // caller has to Disconnect before the pair goes away.
            var connector = new Connector();
            port = new RS232(pair.A);
            connector.SelectedConnection = port;
            connector.BaudRate = BaudRate.RS232_115200;
            connector.Connect();
            return connector;
        }

        private static byte[] Reply(MessageIDs id, params byte[] data)
        {
            // Gives the bytes the device would send for this id and data: STX, id, length, data,
            // checksum, ETX.
            return new RS232.Frame((byte)id, data).GetBytes();
        }

        [Fact]
        public void Connect_OpensThePortOfferedToTheConnectButton()
        {
            using var pair = new SerialPair();
            var connector = new Connector();
            // The baud rate list shown to the user includes 115200 under that text.
            Assert.Contains(new KeyValuePair<string, BaudRate>("115200", BaudRate.RS232_115200), connector.AvailableBaudRate);

            var port = new RS232(pair.A);
            connector.SelectedConnection = port;
            connector.BaudRate = BaudRate.RS232_115200;
            IPort connected = null;
            connector.Connected += (s, p) => connected = p;
            // Before Connect, SetReady leaves ChannelsReady false. After Connect the same call
            // sets it.
            connector.SetReady();
            Assert.False(connector.ChannelsReady);

            connector.Connect();

            Assert.True(connector.IsConnected);
            // The Connected event hands over the selected port object itself.
            Assert.Same(port, connected);
            connector.SetReady();
            Assert.True(connector.ChannelsReady);
            connector.Disconnect();
        }

        [Fact]
        public void Connector_NullBaudRateFallsBackTo115200()
        {
            var connector = new Connector();
            connector.BaudRate = null;
            Assert.Equal(BaudRate.RS232_115200, connector.BaudRate);
        }

        [Fact]
        public void Send_FramesTheRequestAndDeliversEachReplyOnceInOrder()
        {
            using var pair = new SerialPair();
            var connector = Connect(pair, out RS232 port);
            var received = new ConcurrentQueue<DataEventArgs>();
            port.DataReceived += (s, e) => received.Enqueue(e);

            port.Send((byte)MessageIDs.Read_SQI, new byte[] { });
            // An empty Read_SQI request is STX 02, id 10 (16), length 00, checksum 10 (id 16 +
            // length 0 + no data) and ETX 03.
            Assert.Equal(new byte[] { 0x02, 0x10, 0x00, 0x10, 0x03 }, pair.Read(5));

            // A reply split across the 500 ms mark since Connect still arrives whole: only a gap
            // of more than 500 ms between its chunks drops the partial frame.
            byte[] sqi = new byte[] { 0xFF, 0x00 }.Concat(Reply(MessageIDs.Read_SQI, 5)).ToArray();
            Thread.Sleep(350);
            pair.Write(sqi[..5]);
            Thread.Sleep(350);
            pair.Write(sqi[5..]);
            Assert.True(SerialPair.WaitUntil(() => received.Count == 1));

            // This reply is cut after its length byte and finished 20 ms later, well inside the
            // gap that would drop it.
            byte[] split = Reply(MessageIDs.Do_CableTest, 1);
            pair.Write(split[..3]);
            Thread.Sleep(20);
            pair.Write(split[3..]);
            // A frame with a wrong checksum is skipped; the frames after it still arrive.
            byte[] corrupt = Reply(MessageIDs.Do_CableTest, 2);
            // corrupt[^2] is the checksum byte just before ETX, so flipping its bits makes the
            // frame fail its check.
            corrupt[^2] ^= 0xFF;
            // The three frames go out in a single write, so the parser must split them from one
            // chunk.
            pair.Write(corrupt.Concat(Reply(MessageIDs.Read_SN_Info, 0x34, 0x12)).Concat(Reply(MessageIDs.Read_T1REG, 0x04, 0x00)).ToArray());

            Assert.True(SerialPair.WaitUntil(() => received.Count >= 4));
            // The extra wait lets any duplicate or late delivery show up before the exact sequence
            // is checked.
            Thread.Sleep(100);
            Assert.Equal(new[] { 16, 17, 90, 1 }, received.Select(e => e.ID));
            Assert.Equal(new[] { "05", "01", "3412", "0400" }, received.Select(e => Convert.ToHexString(e.Data)));
            connector.Disconnect();
        }

        [Fact]
        public void Send_RaisesResponseTimeoutOnlyWhenUnanswered()
        {
            using var pair = new SerialPair();
            var connector = Connect(pair, out RS232 port);
            var timeouts = new ConcurrentQueue<int>();
            port.ResponseTimeout += (s, id) => timeouts.Enqueue(id);
            var watch = Stopwatch.StartNew();

            port.Send((byte)MessageIDs.Read_SQI, new byte[] { });

            Assert.True(SerialPair.WaitUntil(() => timeouts.Count > 0));
            // The timeout event must take at least 400 ms but still arrive within the 5 s wait.
            Assert.InRange(watch.ElapsedMilliseconds, 400, 5000);
            Assert.Equal(new[] { (int)MessageIDs.Read_SQI }, timeouts);

            bool answered = false;
            port.DataReceived += (s, e) => answered = true;
            port.Send((byte)MessageIDs.Do_CableTest, new byte[] { });
            // This drains both unread requests, 5 bytes each: the unanswered Read_SQI and this
            // Do_CableTest.
            pair.Read(10);
            pair.Write(Reply(MessageIDs.Do_CableTest, 3));
            Assert.True(SerialPair.WaitUntil(() => answered));
            // Waiting a further second, well past the timeout window, shows that an answered
            // request raises no timeout.
            Thread.Sleep(1000);
            Assert.Equal(new[] { (int)MessageIDs.Read_SQI }, timeouts);
            connector.Disconnect();
        }

        [Fact]
        public void Disconnect_ClosesDuringPollingAndReconnectDeliversEachReplyOnce()
        {
            using var pair = new SerialPair();
            // Disconnect before any Connect has nothing to end.
            new RS232(pair.A).Disconnect();
            var connector = Connect(pair, out RS232 port);
            bool disconnected = false;
            connector.Disconnected += (s, e) => disconnected = true;
            // ChannelsReady is set by hand so the test can show that Disconnect clears it.
            connector.ChannelsReady = true;

            // The window's poll: every reply sends the next request while connected, and the
            // device answers each one, so replies are in flight when the port closes.
            int replies = 0;
            EventHandler<DataEventArgs> poll = (s, e) =>
            {
                Interlocked.Increment(ref replies);
                if (connector.IsConnected)
                {
                    port.Send((byte)MessageIDs.Read_SQI, new byte[] { });
                }
            };
            port.DataReceived += poll;
            bool stop = false;
            var device = Task.Run(() =>
            {
                // The short read timeout lets the device loop see the stop flag soon after polling
                // ends.
                pair.Device.ReadTimeout = 100;
                while (!stop)
                {
                    try
                    {
                        // Each request here is an empty 5-byte frame, answered with SQI 7.
                        pair.Read(5);
                        pair.Write(Reply(MessageIDs.Read_SQI, 7));
                    }
                    catch (TimeoutException)
                    {
                    }
                }
            });
            port.Send((byte)MessageIDs.Read_SQI, new byte[] { });
            // At least 50 round trips are made, so requests and replies are still moving when
            // Disconnect runs.
            Assert.True(SerialPair.WaitUntil(() => replies >= 50));

            connector.Disconnect();

            Assert.False(connector.IsConnected);
            Assert.True(disconnected);
            Assert.False(connector.ChannelsReady);
            Assert.False(connector.Connecting);
            // The device task stops and the poll handler is removed, so replies after the
            // reconnect send no new requests.
            stop = true;
            device.Wait();
            port.DataReceived -= poll;

            var received = new ConcurrentQueue<DataEventArgs>();
            var threads = new ConcurrentDictionary<int, bool>();
            port.DataReceived += (s, e) =>
            {
                received.Enqueue(e);
                // Each thread that delivers a reply is recorded, and the later Assert.Single needs
                // every delivery on one thread.
                threads[Environment.CurrentManagedThreadId] = true;
            };
            connector.Connect();
            Assert.True(connector.IsConnected);
            // A processing thread left from the first connection would take some of these.
            byte[] values = Enumerable.Range(1, 20).Select(v => (byte)v).ToArray();
            foreach (byte value in values)
            {
                pair.Write(Reply(MessageIDs.Do_CableTest, value));
                // A short gap between the 20 replies spreads them over several reads.
                Thread.Sleep(5);
            }
            Assert.True(SerialPair.WaitUntil(() => received.Count(e => e.ID == (int)MessageIDs.Do_CableTest) >= values.Length));
            Thread.Sleep(100);
            // Values 1 to 20 must arrive once each and in the order they were written.
            Assert.Equal(values, received.Where(e => e.ID == (int)MessageIDs.Do_CableTest).Select(e => e.Data[0]));
            Assert.Single(threads);
            connector.Disconnect();
        }

        [Fact]
        public void Disconnect_ResetClearsEveryStatusField()
        {
            // Every field starts at a value other than its reset value, so Reset visibly changes
            // all ten of them.
            var status = new DeviceStatus
            {
                SignalQuality = SignalQuality.ClassE,
                CableStatus = CableStatus.Open,
                MasterSlave = MasterSlave.Master,
                LinkStatus = LinkStatus.Up,
                PolarityInversion = PolarityInversion.Inversion,
                Speed = Speed.OneHundredMbs,
                LocalRecieverErrCnt = 3,
                RemoteRecieverErrCnt = 7,
                OUI = "ABC",
                SerialNumber = "1234ABCD"
            };
            var raised = new List<string>();
            status.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            status.Reset();

            Assert.Null(status.SignalQuality);
            Assert.Null(status.CableStatus);
            Assert.Null(status.MasterSlave);
            Assert.Null(status.LinkStatus);
            Assert.Null(status.PolarityInversion);
            Assert.Null(status.Speed);
            Assert.Null(status.LocalRecieverErrCnt);
            Assert.Null(status.RemoteRecieverErrCnt);
            // After Reset, OUI is the empty string and SerialNumber is "-", not null.
            Assert.Equal(string.Empty, status.OUI);
            Assert.Equal("-", status.SerialNumber);
            // Ten distinct names, one for each field set above, must be raised.
            Assert.Equal(10, raised.Distinct().Count());
        }

        [Fact]
        public void DeviceInformationReads_SendTheirEmptyFrames()
        {
            using var pair = new SerialPair();
            var connector = Connect(pair, out RS232 port);

            port.ReadSN();
            port.ReadHW();
            port.ReadSW();
            port.ReadStatus();

            // Each read sends an empty frame whose checksum equals its id, because length and data
            // add 0: ids 5A to 5D (90 to 93).
            Assert.Equal("025A005A03" + "025B005B03" + "025C005C03" + "025D005D03", Convert.ToHexString(pair.Read(20)));
            connector.Disconnect();
        }
    }
}
