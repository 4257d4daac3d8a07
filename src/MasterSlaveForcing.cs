namespace MediaConverterPCApp
{
    /// <summary>
    /// Master/Slave power state forcing.
    /// </summary>
    public enum MasterSlaveForcing
    {
        /// <summary>
        /// No force.
        /// </summary>
        NoForce = 0x00,

        /// <summary>
        /// Slave.
        /// </summary>
        Slave = 0x01,

        /// <summary>
        /// Master.
        /// </summary>
        Master = 0x02
    }
}

namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Master/Slave power state.
    /// </summary>
    public enum MasterSlave : byte
    {
        /// <summary>
        /// Slave
        /// </summary>
        Slave = 0x00,

        /// <summary>
        /// Master.
        /// </summary>
        Master = 0x01
    }
}
