using System.Threading;

namespace ZallaLor.Common
{
    /// <summary>
    /// Takes and releases the named mutex that guards a settings file while XmlContainerBase reads or writes it.
    /// </summary>
    internal static class FileMutex
    {
        public static void Lock(Mutex mutex)
        {
            mutex.WaitOne();
        }

        public static void Unlock(Mutex mutex)
        {
            mutex.ReleaseMutex();
        }
    }
}
