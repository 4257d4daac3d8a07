namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Slow channel
    /// </summary>
    public enum SlowChannelMode
    {
        /// <summary>
        /// Fast only
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Fast Channel only")]
        FastOnly = 0,

        /// <summary>
        /// Short Serial
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Short Serial")]
        ShortSerial = 0x01,

        /// <summary>
        /// Enhanced Short Serial
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Enhanced Serial")]
        EnhancedSerial = 0x02
    }
}
