using System;

namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Bit 2- Rx or Tx
    /// </summary>
    [Flags]
    public enum Direction : byte
    {
        /// <summary>
        /// Tx
        /// </summary>
        Tx = 0x00,

        /// <summary>
        /// Rx
        /// </summary>
        Rx = 0x04
    }
}
