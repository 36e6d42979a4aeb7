namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the IWindowSettings interface.
    /// </summary>
    public interface IWindowSettings : IVersion
    {
        /// <summary>
        /// Gets or sets the Top properties.
        /// </summary>
        double Top { get; set; }
    
        /// <summary>
        /// Gets or sets the Left properties.
        /// </summary>
        double Left { get; set; }
    
        /// <summary>
        /// Gets or sets the Height properties.
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Gets or sets the Width properties.
        /// </summary>
        double Width { get; set; }
    }
}
