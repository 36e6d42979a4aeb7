using System.Threading;
using Xunit;

namespace ZallaLor.Client.Desktop.Tests
{
    [Collection("FirstInstance")]
    public class FirstInstanceTests
    {
        // App.OnStartup: the first start creates the named mutex; a later start finds it held until the first releases it.
        [Fact]
        public void OnlyTheFirstStartHoldsTheMutexUntilItIsReleased()
        {
            FirstInstance.Set();
            Assert.True(FirstInstance.IsFirst);

            using (new Mutex(false, "{BBE94FA0-A991-4FA0-8DC6-E1761F6668D2}", out var createdBySecond))
            {
                Assert.False(createdBySecond);
            }

            FirstInstance.Release();
            FirstInstance.Set();
            Assert.True(FirstInstance.IsFirst);
            FirstInstance.Release();
        }
    }
}
