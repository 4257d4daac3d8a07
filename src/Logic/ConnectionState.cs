namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Communication connection status.
    /// </summary>
    public enum ConnectionState
    {
        /// <summary>
        /// Disconnected
        /// </summary>
        Disconnected = 0,

        /// <summary>
        /// Port connected
        /// Not ready for use.
        /// </summary>
        PortConnected = 1,

        /// <summary>
        /// Channel 1 ready.
        /// </summary>
        Channel1Ready = 3,

        /// <summary>
        /// Channel 2 ready.
        /// </summary>
        Channel2Ready = 5,

        /// <summary>
        /// Both channels ready.
        /// </summary>
        ChannelsReady = 7
    }
}
