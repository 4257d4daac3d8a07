/*
 * Tests DataModel's SENT frames. The byte constructor unpacks status, nibbles and both CRCs, the
 * slow serial parser reads a frame and rebuilds the same bytes, and too short input is rejected.
 */
using System;
using MediaConverterPCApp.Logic;
using Xunit;

namespace MediaConverterPCApp.Tests
{
    /// <summary>
    /// SENT frames: the fast frame bytes and the slow serial frames.
    /// </summary>
    public class DataModelTests
    {
        [Fact]
        public void ByteConstructor_UnpacksStatusNibblesAndCrcs()
        {
            // Status 2 with three nibbles, values low nibble first, then CRC calculated 5 and
            // received E.
            var model = new DataModel(new byte[] { 0x32, 0xBA, 0x0C, 0x5E }, Direction.Rx, 1, 0);

            Assert.Equal(2, model.Status);
            // 0xBA gives A and then B, low nibble first, and 0x0C gives C. In 0x5E the low nibble
            // E is the received CRC and the high nibble 5 the calculated one.
            Assert.Equal(new byte[] { 0x0A, 0x0B, 0x0C }, model.Data);
            Assert.Equal(0x0E, model.CrcReceived);
            Assert.Equal(0x05, model.CrcCalculated);
        }

        [Theory]
        [InlineData("0512340A0B", SlowChannelMode.ShortSerial, false, "12")]
        [InlineData("07ABCDC53F", SlowChannelMode.EnhancedSerial, true, "ABCD")]
        public void ParseSlowFrame_ReadsAndBuildsTheSameBytes(string hex, SlowChannelMode frame, bool enhanced, string data)
        {
            byte[] bytes = Convert.FromHexString(hex);

            DataModel model = DataModel.ParseSlowFrame(bytes);

            Assert.Equal(frame, model.Frame);
            Assert.Equal(enhanced, model.EnhancedFormat);
            // The slow frame's first byte is taken as its ID.
            Assert.Equal(bytes[0], model.ID);
            Assert.Equal(data, Convert.ToHexString(model.Data));
            // The instance ParseSlowFrame must rebuild exactly the bytes that were parsed.
            Assert.Equal(bytes, model.ParseSlowFrame());
        }

        [Fact]
        public void ParseSlowFrame_RejectsShortInput()
        {
            // Four bytes are too few for a slow frame and raise FormatException.
            Assert.Throws<FormatException>(() => DataModel.ParseSlowFrame(new byte[4]));
        }
    }
}
