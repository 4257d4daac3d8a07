namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// CRC mode.
    /// </summary>
    public enum CrcMode : byte
    {
        /// <summary>
        /// Off
        /// </summary>
        Off = 0x00,

        /// <summary>
        /// Hardware CRC
        /// </summary>
        HwCrc = 0x01,

        /// <summary>
        /// Software CRC
        /// </summary>
        SwCrc = 0x02
    }
}
