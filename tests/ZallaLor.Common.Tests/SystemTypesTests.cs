/*
 * Checks the wrappers behind the SystemTypes interfaces. SvMutex is tested across two threads,
 * because a mutex belongs to the thread that holds it. FileStreamFactory is tested by opening one
 * temporary file in several modes and checking the bytes it ends with.
 */
using System;
using System.IO;
using System.Threading;
using ZallaLor.SystemTypes.Interfaces;
using SvMutex = ZallaLor.Common.SvMutex;
using FileStreamFactory = ZallaLor.Common.FileStreamFactory;
using Xunit;

namespace ZallaLorCommon.Tests
{
    public class SystemTypesTests
    {
        [Fact]
        public void MutexHoldsOffASecondHolderUntilReleased()
        {
            // A unique name keeps this mutex apart from any other test or process.
            string name = "ZallaLor.Common.Tests." + Guid.NewGuid().ToString("N");
            IMutex first = new SvMutex(false, name);
            first.WaitOne();
            using (var acquired = new ManualResetEventSlim())
            {
                // A second thread is needed because the thread that already holds the mutex would
                // not block on it.
                var other = new Thread(() =>
                {
                    IMutex second = new SvMutex(false, name);
                    second.WaitOne();
                    acquired.Set();
                    second.ReleaseMutex();
                });
                other.Start();

                // Within 300 ms the other thread must still be waiting, because the first holder
                // has not released.
                Assert.False(acquired.Wait(300));
                first.ReleaseMutex();
                // Once released, the waiting thread should get the mutex well within five seconds.
                Assert.True(acquired.Wait(5000));
                other.Join();
            }

            // The first holder gave the mutex up already, so releasing again throws
            // ApplicationException, as a .NET Mutex does.
            Assert.Throws<ApplicationException>(() => first.ReleaseMutex());
        }

        [Fact]
        public void FileStreamFactoryOpensAsAsked()
        {
            IFileStreamFactory factory = new FileStreamFactory();
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            try
            {
                using (var stream = factory.GetFileStream(file, FileMode.Create))
                    stream.Write(new byte[] { 1, 2, 3 }, 0, 3);

                // Opened read-only, the stream must not allow writing, and it holds the three
                // bytes written before.
                using (var stream = factory.GetFileStream(file, FileMode.Open, FileAccess.Read))
                {
                    Assert.False(stream.CanWrite);
                    Assert.Equal(3, stream.Length);
                }

                // Append adds one byte after the existing three, giving 1, 2, 3, 4.
                using (var stream = factory.GetFileStream(file, FileMode.Append, FileAccess.Write, FileShare.Read))
                    stream.WriteByte(4);

                Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(file));
                // CreateNew fails when the file exists, and Open fails when it does not.
                Assert.Throws<IOException>(() => factory.GetFileStream(file, FileMode.CreateNew));
                Assert.Throws<FileNotFoundException>(() => factory.GetFileStream(file + ".missing", FileMode.Open));
            }
            finally
            {
                // The finally block deletes the file even if an assertion fails.
                File.Delete(file);
            }
        }
    }
}
