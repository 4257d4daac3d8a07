namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Bounded Channel
    /// </summary>
    public enum BoundChannel
    {
        /// <summary>
        /// Disabled
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Disabled")]
        Disabled = 0,

        /// <summary>
        /// Channel 1
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "SENT 1")]
        Channel1 = 1,

        /// <summary>
        /// Channel 2
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "SENT 2")]
        Channel2 = 2
    }
}
