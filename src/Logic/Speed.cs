namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Speed.
    /// </summary>
    public enum Speed : byte
    {
        /// <summary>
        /// 10 Mbit/s
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "10 Mbit/s")]
        TenMbs = 0x00,

        /// <summary>
        /// 100 Mbit/s
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "100 Mbit/s")]
        OneHundredMbs = 0x01
    }
}
