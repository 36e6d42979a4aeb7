namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the ILogContext interface.
    /// </summary>
    public interface ILogContext
    {
        /// <summary>
        /// Represents the SetThreadContext method.
        /// </summary>
        /// <param name="context">The Context.</param>
        void SetThreadContext(string context);
    }
}
