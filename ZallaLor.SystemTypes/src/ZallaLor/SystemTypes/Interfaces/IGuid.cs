namespace ZallaLor.SystemTypes.Interfaces
{
    using System;

    /// <summary>
    /// Represents the IGuid interface.
    /// </summary>
    public interface IGuid
    {
        /// <summary>
        /// Represents the NewGuid method.
        /// </summary>
        /// <returns>Returns the new Guid.</returns>
        Guid NewGuid();
    }
}
