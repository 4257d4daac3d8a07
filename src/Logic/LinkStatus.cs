namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Link status
    /// </summary>
    public enum LinkStatus : byte
    {
        /// <summary>
        /// Down
        /// </summary>
        Down = 0x00,

        /// <summary>
        /// Up
        /// </summary>
        Up = 0x01
    }
}
