namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the IVersion interface.
    /// </summary>
    public interface IVersion
    {
        /// <summary>
        /// Gets the Version properties.
        /// </summary>
        string Version { get; }
    }
}
