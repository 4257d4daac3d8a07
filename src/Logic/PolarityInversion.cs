namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// SENT polarity inversion
    /// </summary>
    public enum PolarityInversion : byte
    {
        /// <summary>
        /// No inversion
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "No Inversion")]
        NoInversion = 0x00,

        /// <summary>
        /// Inversion
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Inversion")]
        Inversion = 0x01
    }
}
