namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Cable status.
    /// </summary>
    public enum CableStatus : byte
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0x00,

        /// <summary>
        /// Open
        /// </summary>
        Open = 0x01,

        /// <summary>
        /// Short
        /// </summary>
        Short = 0x02,

        /// <summary>
        /// Connected to Master
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Connected to master")]
        ConnectedToMaster = 0x03
    }
}
