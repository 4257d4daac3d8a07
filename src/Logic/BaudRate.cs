namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Baud rate
    /// </summary>
    public enum BaudRate
    {
        /// <summary>
        /// 115200
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "115200", ResourceType = typeof(RS232))]
        [System.ComponentModel.DefaultValue(true)]
        RS232_115200 = 115200,

        /// <summary>
        /// 9600
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "9600", ResourceType = typeof(RS232))]
        RS232_9600 = 9600,

        /// <summary>
        /// 19200
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "19200", ResourceType = typeof(RS232))]
        RS232_19200 = 19200,
    }
}
