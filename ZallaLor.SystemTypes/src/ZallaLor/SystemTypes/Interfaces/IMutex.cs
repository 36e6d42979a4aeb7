namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the IMutex interface.
    /// </summary>
    public interface IMutex
    {
        /// <summary>
        /// Represents the WaitOne method.
        /// </summary>
        void WaitOne();

        /// <summary>
        /// Represents the ReleaseMutex method.
        /// </summary>
        void ReleaseMutex();
    }
}
