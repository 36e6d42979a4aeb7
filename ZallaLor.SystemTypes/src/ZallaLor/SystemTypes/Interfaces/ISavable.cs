namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the ISavable interface.
    /// </summary>
    public interface ISavable
    {
        /// <summary>
        /// Represents the Save method.
        /// </summary>
        void Save();
    }
}
