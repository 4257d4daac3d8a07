using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

// The tests wait on real serial timing (RS232's 500 ms windows and reply timers), so they run one
// at a time rather than loading the machine in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaConverterPCApp.Tests
{
    /// <summary>
    /// A virtual serial pair made with socat: the app opens A, the test plays the device on B.
    /// </summary>
    public sealed class SerialPair : IDisposable
    {
        private readonly Process socat;
        private readonly string folder;

        public string A { get; }

        public SerialPort Device { get; }

        static SerialPair()
        {
            // The tests block a pool thread while they wait, and a busy machine adds pool threads
            // slowly; the serial events and reply timers run on the pool, so keep room for them.
            ThreadPool.GetMinThreads(out int workers, out int completionPorts);
            ThreadPool.SetMinThreads(Math.Max(workers, 16), completionPorts);
        }

        public SerialPair()
        {
            folder = Directory.CreateTempSubdirectory("serial-pair").FullName;
            A = Path.Combine(folder, "A");
            string b = Path.Combine(folder, "B");
            socat = Process.Start("socat", $"pty,raw,echo=0,link={A} pty,raw,echo=0,link={b}");
            Assert.True(WaitUntil(() => File.Exists(A) && File.Exists(b)), "socat made no pair");
            Device = new SerialPort(b, 115200) { ReadTimeout = 5000 };
            Device.Open();
        }

        /// <summary>
        /// Polls the condition for up to the given time (5 s by default).
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, int milliseconds = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Reads exactly count bytes that the app wrote.
        /// </summary>
        public byte[] Read(int count)
        {
            var bytes = new byte[count];
            for (int read = 0; read < count;)
            {
                read += Device.Read(bytes, read, count - read);
            }
            return bytes;
        }

        /// <summary>
        /// Reads one frame that the app wrote and returns its id and data.
        /// </summary>
        public (byte ID, byte[] Data) ReadFrame()
        {
            byte[] head = Read(3);
            byte[] rest = Read(head[2] + 2);
            return (head[1], rest[..head[2]]);
        }

        public void Write(params byte[] bytes)
        {
            Device.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            Device.Dispose();
            socat.Kill();
            socat.WaitForExit();
            socat.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
