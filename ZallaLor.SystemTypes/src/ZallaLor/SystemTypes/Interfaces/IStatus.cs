namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the IStatus interface.
    /// </summary>
    public interface IStatus
    {
        /// <summary>
        /// Gets or sets the Status properties.
        /// </summary>
        bool? Status { get; set; }
    }
}
