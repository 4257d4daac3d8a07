using System;

namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Rx/Tx frame item format.
    /// </summary>
    public enum Format
    {
        /// <summary>
        /// Decimal
        /// </summary>
        Dec = 0,

        /// <summary>
        /// Hex
        /// </summary>
        Hex = 1
    }
}
