namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Interface type
    /// </summary>
    public enum InterfaceType
    {
        /// <summary>
        /// RS232
        /// </summary>
        RS232 = 0
    }
}
