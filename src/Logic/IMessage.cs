namespace MediaConverterPCApp.Logic
{
    /// <summary>
    /// Communication message.
    /// </summary>
    public interface IMessage
    {
        /// <summary>
        /// Data (excludes id)
        /// </summary>
        byte[] Data { get; }

        /// <summary>
        /// Get bytes includeing id.
        /// </summary>
        /// <returns>List of bytes.</returns>
        byte[] GetBytes();
    }
}
