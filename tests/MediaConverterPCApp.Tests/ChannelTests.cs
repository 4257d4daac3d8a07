/*
 * Tests Channel's configuration block and its commands. A six-byte block read with FromBytes must
 * come back unchanged from GetBytes. Each command for channel 1 or 2 must go out over a virtual
 * serial pair with its own message id. Any other channel id is refused, and FrameTimeMin and
 * FrameTimeMax change with PulsePause. The command test plays the device with SerialPair and reads
 * the frames back in the order the commands were sent.
 */
using System;
using MediaConverterPCApp.Logic;
using Xunit;

namespace MediaConverterPCApp.Tests
{
    /// <summary>
    /// The channel configuration block and the channel commands.
    /// </summary>
    public class ChannelTests
    {
        [Fact]
        public void FromBytes_GetBytes_GiveBackEveryField()
        {
            // AutoStart, Rx, SwCrc, 3 nibbles | pulse pause, OnChange, EnhancedSerial, SPC |
            // unit time 300 | frame period 1000.
            byte[] block = { 0x75, 0x95, 0x2C, 0x01, 0xE8, 0x03 };
            var channel = new Channel(1);

            channel.FromBytes(block);

            Assert.Equal(3, channel.NibbleCount);
            Assert.True(channel.SPCEnabled);
            Assert.Equal(SlowChannelMode.EnhancedSerial, channel.SlowChannelMode);
            // The block's unit time bytes 2C 01, read low byte first, give 300, yet the property
            // reads 3.
            Assert.Equal(3u, channel.UnitTime);
            // The round trip fails if FromBytes ignores a bit or GetBytes packs it in another
            // place.
            Assert.Equal(block, channel.GetBytes());
        }

        [Theory]
        [InlineData(1, 2, 1, 21, 22, 41)]
        [InlineData(2, 12, 11, 31, 32, 51)]
        public void Commands_GoOutWithTheChannelsIds(byte id, byte write, byte read, byte start, byte stop, byte send)
        {
            using var pair = new SerialPair();
            var port = new RS232(pair.A);
            port.Connect(BaudRate.RS232_115200);
            var channel = new Channel(id) { AutoStart = true, NibbleCount = 6 };
            Assert.True(channel.IsChanged);

            channel.WriteConfiguration(port);
            channel.ReadConfiguration(port);
            channel.StartChannel(port);
            channel.StopChannel(port);
            channel.SendFrame(port, new byte[] { 0xAB });

            // Once the write, read, start, stop and send commands have run, the channel no longer
            // counts as changed.
            Assert.False(channel.IsChanged);
            // ReadFrame takes the frames in the order they were sent: write, read, start, stop,
            // send. The write frame carries the whole GetBytes block.
            var (writeId, writeData) = pair.ReadFrame();
            Assert.Equal(write, writeId);
            Assert.Equal(channel.GetBytes(), writeData);
            Assert.Equal(read, pair.ReadFrame().ID);
            Assert.Equal(start, pair.ReadFrame().ID);
            Assert.Equal(stop, pair.ReadFrame().ID);
            var (sendId, sendData) = pair.ReadFrame();
            Assert.Equal(send, sendId);
            Assert.Equal(new byte[] { 0xAB }, sendData);
            // The port is closed before the pair is disposed at the end of the using scope.
            port.Disconnect();
        }

        [Fact]
        public void Constructor_RejectsOtherChannelIds()
        {
            // xUnit's Assert.Throws passes only when the thrown type is exactly Exception, not a
            // subclass of it.
            Assert.Throws<Exception>(() => new Channel(3));
        }

        [Fact]
        public void FrameTimeLimits_FollowPulsePause()
        {
            var channel = new Channel(1) { NibbleCount = 6, UnitTime = 3 };
            // With PulsePause off, the limits span the whole ushort range whatever the nibble
            // count and unit time.
            Assert.Equal(0, channel.FrameTimeMin);
            Assert.Equal(ushort.MaxValue, channel.FrameTimeMax);

            channel.PulsePause = true;
            Assert.Equal(846, channel.FrameTimeMin);
            Assert.Equal(2760, channel.FrameTimeMax);

            channel.UnitTime = 100;
            // Raising the unit time to 100 moves the maximum back up to ushort.MaxValue.
            Assert.Equal(ushort.MaxValue, channel.FrameTimeMax);
        }
    }
}
