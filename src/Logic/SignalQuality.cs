namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// SQI (Signal quality).
    /// </summary>
    public enum SignalQuality : byte
    {
        /// <summary>
        /// 0 - Unstable Link 
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Unstable Link")]
        Worst = 0x00,

        /// <summary>
        /// 1 - Unstable Link
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Unstable link")]
        ClassA = 0x01,

        /// <summary>
        /// 2 - Unstable link
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Unstable link")]
        ClassB = 0x02,

        /// <summary>
        /// 3 - Good Link
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Good link")]
        ClassC = 0x03,

        /// <summary>
        /// 4 - Good Link
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Good link")]
        ClassD = 0x04,

        /// <summary>
        /// 5 - Good Link
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Good link")]
        ClassE = 0x05,

        /// <summary>
        /// 6 - Very good Link
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Very good link")]
        ClassF = 0x06,

        /// <summary>
        /// 7 - Very good Link
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Very good link")]
        ClassG = 0x07,

        /// <summary>
        /// Unknown
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Unknown")]
        Unknown = 0x08
    }
}
