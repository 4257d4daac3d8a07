/*
 * Gathers the one-byte identifiers exchanged with the device as constants. Device-wide IDs sit at
 * the top level, and per-channel and per-analog-output IDs sit in nested classes. Being typed
 * byte, they fit the byte id that IPort.Send takes and the id that IMessage.GetBytes puts ahead of
 * Data. Paired groups mirror each other at a fixed offset.
 */
namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Common message IDs, also used as commands.
    /// </summary>
    public static class MessageID
    {
        /// <summary>
        /// The trailing decimal comments repeat each hex value; 0x5A to 0x5D are four consecutive
        /// read requests.
        /// </summary>
        public const byte ReadSN = 0x5A;                            // 90,
        public const byte ReadHwInfo = 0x5B;                        // 91,
        public const byte ReadSwInfo = 0x5C;                        // 92,
        public const byte ReadStatus = 0x5D;                        // 93,
        public const byte WriteCanConfig = 0x51;                    // 81,
        /// <summary>
        /// The Rx and Tx ID read/write pairs are adjacent, 84 to 87, three above WriteCanConfig at
        /// 81.
        /// </summary>
        public const byte ReadRxID = 0x54;                          // 84,               
        public const byte WriteRxID = 0x55;                         // 85,               
        public const byte ReadTxID = 0x56;                          // 86,               
        public const byte WriteTxID = 0x57;                         // 87,

        /// <summary>
        /// These three configuration IDs are consecutive, 0x3C to 0x3E (60 to 62).
        /// </summary>
        public const byte LoadConfig = 0x3C;                        // 60,
        public const byte SaveConfig = 0x3D;                        // 61,
        public const byte LoadDefConfig = 0x3E;                     // 62,

        public const byte BootReset = 0x63;                         // 99	

        /// <summary>
        /// 0xFF is 255, the largest byte value, well apart from every other ID here.
        /// </summary>
        public const byte Error = 0xFF;

        /// <summary>
        /// Channel 1 message IDs, also used as commands.
        /// </summary>
        public static class Channel1
        {
            /// <summary>
            /// Channel2 repeats this layout with commands shifted by 10 (ReadConfig 1 becomes 11,
            /// Send 41 becomes 51) and the received and echo IDs shifted by 100 (FrameReceived 100
            /// becomes 200, TxEcho 110 becomes 210).
            /// </summary>
            public const byte ReadConfig = 0x01;                    // 1,  
            public const byte WriteConfig = 0x02;                   // 2, 

            public const byte Start = 0x15;                         // 21,
            public const byte Stop = 0x16;                          // 22,

            public const byte Send = 0x29;                          // 41,
            public const byte TransmitSlow = 0x2A;                  // 42,

            /// <summary>
            /// These three are consecutive, 100 to 102, with TxEcho ten above at 110.
            /// </summary>
            public const byte FrameReceived = 0x64;                 // 100,
            public const byte SlowFrameReceived = 0x65;             // 101,
            public const byte ErrorReceived = 0x66;                 // 102

            public const byte TxEcho = 0x6E;                        // 110
        }

        /// <summary>
        /// Channel 2 message IDs, also used as commands.
        /// </summary>
        public static class Channel2
        {
            /// <summary>
            /// Stop is declared first, but its value 0x20 still follows Start 0x1F, as Start 0x15
            /// and Stop 0x16 do on Channel1.
            /// </summary>
            public const byte Stop = 0x20;                          // 32,
            public const byte ReadConfig = 0x0B;                    // 11,
            public const byte WriteConfig = 0x0C;                   // 12,
            public const byte Start = 0x1F;                         // 31,

            public const byte Send = 0x33;                          // 51
            public const byte TransmitSlow = 0x34;                  // 52

            public const byte FrameReceived = 0xC8;                 // 200,
            public const byte SlowFrameReceived  = 0xC9;            // 201
            public const byte ErrorReceived = 0xCA;                 // 202

            public const byte TxEcho = 0xD2;                        // 210
        }

        /// <summary>
        /// Analog Output channel 1 message IDs, also used as commands.
        /// </summary>
        public static class DAC1
        {
            /// <summary>
            /// DAC2 repeats these four IDs four higher, so ReadConfig 0x46 becomes 0x4A and
            /// WriteLimits 0x49 becomes 0x4D.
            /// </summary>
            public const byte ReadConfig = 0x46;                    // 70,
            public const byte WriteConfig = 0x47;                   // 71,
            public const byte ReadLimits = 0x48;                    // 72,
            public const byte WriteLimits = 0x49;                   // 73
        }

        /// <summary>
        /// Analog Output channel 2 message IDs, also used as commands.
        /// </summary>
        public static class DAC2
        {
            public const byte ReadConfig = 0x4A;                    // 74,
            public const byte WriteConfig = 0x4B;                   // 75,
            public const byte ReadLimits = 0x4C;                    // 76,
            public const byte WriteLimits = 0x4D;                   // 77,
        }
    }

   
}
