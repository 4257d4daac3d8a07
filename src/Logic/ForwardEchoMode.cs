namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Bound SENT channel behaviour on change detection.
    /// </summary>
    public enum ForwardEchoMode
    {
        /// <summary>
        /// No echo.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Fast as possible / No echo")]
        NoEcho = 0x00,

        /// <summary>
        /// Echo every fixed 100 ms.
        /// Send previous value on timeout.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "Fixed 100ms")]
        Fixed = 0x01,

        /// <summary>
        /// Echo every 100 ms on change.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "On change + 1s")]
        OnChange = 0x02
    }
}
