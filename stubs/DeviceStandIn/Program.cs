// A plain stand-in for the media converter, not its firmware: a console program on the far end
// of a virtual serial pair that answers the requests MainWindow sends, so the program can be
// tried without the device. Start: dotnet run --project stubs/DeviceStandIn -- PORT [name=value ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;

namespace DeviceStandIn
{
    internal static class Program
    {
        private const byte STX = 0x02;
        private const byte ETX = 0x03;

        private const byte ReadT1Register = 1;
        private const byte ReadSignalQuality = 16;
        private const byte DoCableTest = 17;
        private const byte WriteMasterSlave = 18;
        private const byte ReadSerialNumber = 90;

        private const string Usage = "usage: DeviceStandIn PORT [sqi=N cable=N serial=HEX master=0|1 link=0|1 polarity=0|1 local-errors=N remote-errors=N]";

        private static readonly Dictionary<byte, ushort> registers = new Dictionary<byte, ushort>();
        private static byte signalQuality = 7;
        private static byte cableStatus = 0;
        private static byte[] serialNumber = { 0x01, 0x00, 0x00, 0x00 };
        private static bool startMaster;
        private static SerialPort port;

        private static int Main(string[] args)
        {
            var values = new Dictionary<string, string>
            {
                ["master"] = "0", ["link"] = "1", ["polarity"] = "0", ["local-errors"] = "0", ["remote-errors"] = "0"
            };
            try
            {
                if (args.Length < 1)
                {
                    throw new FormatException();
                }
                foreach (string arg in args.Skip(1))
                {
                    string[] pair = arg.Split('=', 2);
                    if (pair.Length != 2)
                    {
                        throw new FormatException();
                    }
                    switch (pair[0])
                    {
                        case "sqi":
                            signalQuality = byte.Parse(pair[1]);
                            break;
                        case "cable":
                            cableStatus = byte.Parse(pair[1]);
                            break;
                        case "serial":
                            // Sent least significant byte first: 1234ABCD goes out as CD AB 34 12.
                            serialNumber = Convert.FromHexString(pair[1]).Reverse().ToArray();
                            break;
                        case "master":
                        case "link":
                        case "polarity":
                        case "local-errors":
                        case "remote-errors":
                            values[pair[0]] = pair[1];
                            break;
                        default:
                            throw new FormatException();
                    }
                }
                startMaster = ParseFlag(values["master"]);
                registers[0x12] = (ushort)(startMaster ? 0x8000 : 0);
                registers[0x01] = (ushort)(ParseFlag(values["link"]) ? 0x0004 : 0);
                registers[0x19] = (ushort)(ParseFlag(values["polarity"]) ? 0x0040 : 0);
                registers[0x1A] = (ushort)(byte.Parse(values["local-errors"]) << 8 | byte.Parse(values["remote-errors"]));
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            port = new SerialPort(args[0], 115200);
            port.Open();
            Console.WriteLine($"Device stand-in listening on {args[0]}");

            var buffer = new List<byte>();
            var chunk = new byte[256];
            while (true)
            {
                int count = port.Read(chunk, 0, chunk.Length);
                buffer.AddRange(chunk.Take(count));
                while (TryTakeFrame(buffer, out byte id, out byte[] data))
                {
                    Console.WriteLine($"request  id {id} data [{Convert.ToHexString(data)}]");
                    Answer(id, data);
                }
            }
        }

        private static bool ParseFlag(string value)
        {
            switch (value)
            {
                case "0":
                    return false;
                case "1":
                    return true;
                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Takes the first whole frame (STX, id, length, data, checksum, ETX) out of the buffer,
        /// dropping any bytes before STX. A frame with a wrong checksum is dropped.
        /// </summary>
        private static bool TryTakeFrame(List<byte> buffer, out byte id, out byte[] data)
        {
            id = 0;
            data = null;
            while (true)
            {
                int start = buffer.IndexOf(STX);
                if (start < 0)
                {
                    buffer.Clear();
                    return false;
                }
                buffer.RemoveRange(0, start);
                if (buffer.Count < 3 || buffer.Count < buffer[2] + 5)
                {
                    return false;
                }
                int length = buffer[2];
                id = buffer[1];
                data = buffer.GetRange(3, length).ToArray();
                byte checksum = buffer[3 + length];
                buffer.RemoveRange(0, length + 5);
                if (checksum == CheckSum(id, data))
                {
                    return true;
                }
                Console.WriteLine($"dropped  id {id}: wrong checksum");
            }
        }

        private static byte CheckSum(byte id, byte[] data)
        {
            return (byte)(id + data.Length + data.Sum(b => b));
        }

        private static void Answer(byte id, byte[] data)
        {
            switch (id)
            {
                case ReadSignalQuality:
                    Send(id, new[] { signalQuality });
                    break;
                case DoCableTest:
                    Send(id, new[] { cableStatus });
                    break;
                case ReadSerialNumber:
                    Send(id, serialNumber);
                    break;
                case ReadT1Register:
                    registers.TryGetValue(data.Length > 0 ? data[0] : (byte)0, out ushort value);
                    Send(id, new[] { (byte)value, (byte)(value >> 8) });
                    break;
                case WriteMasterSlave:
                    // 2 forces master, 1 slave, 0 puts back the role given at the start.
                    bool master = data.Length > 0 && (data[0] == 2 || data[0] == 0 && startMaster);
                    registers[0x12] = (ushort)(master ? 0x8000 : 0);
                    Console.WriteLine($"role     {(master ? "master" : "slave")}");
                    break;
            }
        }

        private static void Send(byte id, byte[] data)
        {
            var frame = new List<byte> { STX, id, (byte)data.Length };
            frame.AddRange(data);
            frame.Add(CheckSum(id, data));
            frame.Add(ETX);
            port.Write(frame.ToArray(), 0, frame.Count);
            Console.WriteLine($"answer   id {id} data [{Convert.ToHexString(data)}]");
        }
    }
}
