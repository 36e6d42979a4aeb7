/*
 * Holds one named system mutex created at construction and forwards waits and releases to it, so
 * every process using the same name shares one lock.
 */
using System.Threading;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Common
{
    /// <summary>
    /// Wrapper class for Mutex that implements IMutex for purpose of DI testing.
    /// </summary>
    public class SvMutex : IMutex
    {
        private readonly Mutex _mutex;

        public SvMutex(bool initiallyOwned, string mutexId)
        {
            _mutex = new Mutex(initiallyOwned, mutexId);
        }

        public SvMutex(bool initiallyOwned, string mutexId, out bool createdNew)
        {
            _mutex = new Mutex(initiallyOwned, mutexId, out createdNew);
        }

        public void WaitOne()
        {
            _mutex.WaitOne();
        }

        public void ReleaseMutex()
        {
            // Must be called by the thread that acquired the mutex, or Mutex throws
            // ApplicationException.
            _mutex.ReleaseMutex();
        }
    }
}
