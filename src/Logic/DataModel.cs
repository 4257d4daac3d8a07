/*
 * Turns received frames into a record of direction, channel, timestamp, status, payload and
 * checksums. The main constructor unpacks nibble-packed frames. The static ParseSlowFrame reads a
 * five-byte slow-channel layout, and the instance ParseSlowFrame writes that layout back. Frame
 * then filters what Data, EnhancedFormat and ID expose.
 */
using System;

namespace MediaConverterPCApp.Logic
{
    public class DataModel
    {
        public TimeSpan TimeSpan { get; set; } = new TimeSpan();
        public Direction Direction { get; set; }
        public int Channel { get; set; }
        public SlowChannelMode Frame { get; set; }


        public byte Status { get; set; } = 0x00;

        public byte[] Data
        {
            get
            {
                // ShortSerial returns dataMsg.SubArray(0,1); other modes return the stored array
                // itself.
                if (Frame != SlowChannelMode.ShortSerial)
                    return dataMsg;
                return dataMsg.SubArray(0,1);
            }
        }
        
        public byte CrcReceived { get; set; } = 0x00;
        public byte CrcCalculated { get; set; } = 0x00;        

        public bool EnhancedFormat
        {
            get
            {
                if (Frame == SlowChannelMode.EnhancedSerial)
                    return enhancedFormat;
                return false;
            }
            set => enhancedFormat = value;
        }

        public byte? ID
        {
            get
            {
                // ID reads as null while Frame has its default value, as after the nibble
                // constructor, which never sets Frame.
                if (Frame != default(SlowChannelMode))
                    return id;
                return null;
            }
            set => id = value;
        }


        byte[] dataMsg;
        bool enhancedFormat = false;
        byte? id = null;
        

        public DataModel(byte[] data, Direction direction, int channel, long timeSpan)
        {
            Direction = direction;
            Channel = channel;

            // Byte 0 packs the status in its low nibble and the payload length in its high one, so
            // length is at most 15; 0x32 gives status 2, length 3.
            Status = (byte)(data[0] &0x0f);
            var length = (byte)((data[0] & 0xf0)>>4);
            TimeSpan = TimeSpan.FromMilliseconds(timeSpan);
            this.dataMsg = new byte[length];
            var j = 1;
            // Each later byte gives two entries, low nibble first, with i also advanced inside the
            // body: with length 3, bytes 0xBA, 0x0C give A, B, C.
            for (int i = 0; i < length; i++)
            {
                dataMsg[i++] = (byte)(data[j] & 0x0f);
                if (i >= length)
                    break;
                dataMsg[i] = (byte)((data[j++] & 0xf0) >> 4);
            }


            CrcReceived = (byte)(data[data.Length - 1] & 0x0f);
            CrcCalculated = (byte)((data[data.Length - 1] & 0xf0) >> 4);
        }

        public DataModel()
        {
        }

        public void SetData(byte[] data)
        {
            this.dataMsg = data;
        }

        public byte[] GetData()
        {
            return this.dataMsg;
        }

        public static DataModel ParseSlowFrame(byte[] data)
        {
            if(data.Length < 5)
                throw new FormatException();
            var res = new DataModel
            {
                dataMsg = new byte[2],
            };

            int i = 0;
            res.id = data[i++];
            res.dataMsg[0] = data[i++];
            res.dataMsg[1] = data[i++];
            // In byte 3, bits 0-5 hold the received checksum, bit 6 picks EnhancedSerial over
            // ShortSerial and bit 7 sets the enhanced format; bits 0-5 of byte 4 hold the
            // calculated checksum.
            res.CrcReceived = (byte)(data[i]&0x3f);
            res.Frame = (data[i]&(1<<6))!=0? SlowChannelMode.EnhancedSerial : SlowChannelMode.ShortSerial;
            res.enhancedFormat = (data[i++] & (1 << 7)) != 0;
            res.CrcCalculated = (byte)(data[i]&0x3f);

            return res;
        }

        public byte[] ParseSlowFrame()
        {
            // id.Value throws InvalidOperationException when no ID has been set.
            var res = new byte[]
            {
                id.Value, this.dataMsg[0], this.dataMsg[1], CrcReceived, 0
            };

            res[3] |= (byte) (Frame == SlowChannelMode.EnhancedSerial ? 1<<6 : 0);
            res[3] |= (byte) (enhancedFormat ? 1<<7 : 0);
            res[4] |= CrcCalculated;

            return res;
        }
    }
}
