/*
 * Builds a ShellViewModel and passes ReadCommandLine an argument array whose first item is the
 * program name. It then reads the private fields that call set, using reflection. The tests share
 * the FirstInstance collection with FirstInstanceTests, so xUnit runs them one after another and
 * no two hold the named mutex at once.
 */
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using Xunit;
using ZallaLor.Client.Desktop.ViewModels;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.Desktop.Tests
{
    // ShellViewModel's constructor reads the command line: what to open or import, how, and whether to open the settings;
    // the first instance then serves the pipe, a later one hands its file over.
    [Collection("FirstInstance")]
    public class ShellCommandLineTests
    {
        private const string MutexName = "{BBE94FA0-A991-4FA0-8DC6-E1761F6668D2}";

        /// <summary>
        /// GetField returns null for a misspelt or renamed field, and the GetValue call on it then
        /// throws, so a renamed field fails the test here.
        /// </summary>
        private static T Field<T>(ShellViewModel shell, string name) =>
            (T)typeof(ShellViewModel).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shell);

        [Fact]
        public void ImportOfAFolderWithItsMetadataThenTheSettings()
        {
            FirstInstance.Set();
            try
            {
                var shell = new ShellViewModel();

                // The path with a space is a single array item, so it comes through whole. -C sets
                // the settings flag, and -i sets an Open import that reads metadata.
                Assert.True(shell.ReadCommandLine(new[] { "ZallaLor.Client.Desktop.exe", "-C", "-i", "/scans/batch 1" }));
                Assert.True(Field<bool>(shell, "_goToConfigure"));
                Assert.Equal(FileSource.Open, Field<FileSource>(shell, "_fileSource"));
                Assert.True(Field<bool>(shell, "_readMetadata"));
                Assert.Equal("/scans/batch 1", Field<string>(shell, "_pathOrFileName"));
            }
            finally
            {
                FirstInstance.Release();
            }
        }

        [Theory]
        [InlineData("-o", FileSource.None, false)]
        [InlineData("-s", FileSource.Scan, true)]
        [InlineData("-s2", FileSource.ScanFlatbed, true)]
        public void OpenAndScanSources(string option, FileSource source, bool readMetadata)
        {
            // ReadCommandLine's result is not checked here; only the parsed fields are.
            var shell = new ShellViewModel();

            // "-s" after "-i" replaces the import's source but keeps reading its metadata.
            shell.ReadCommandLine(option == "-o" ? new[] { "exe", "-o", "a.tif" } : new[] { "exe", "-i", "a.tif", option });

            Assert.Equal(source, Field<FileSource>(shell, "_fileSource"));
            Assert.Equal(readMetadata, Field<bool>(shell, "_readMetadata"));
            Assert.Equal("a.tif", Field<string>(shell, "_pathOrFileName"));
            Assert.False(Field<bool>(shell, "_goToConfigure"));
        }

        [Fact]
        public void ALaterInstanceHandsItsFileOverUnlessItRunsAsTheSystemAccount()
        {
            // The test holds the mutex itself, so FirstInstance.Set finds it taken and the shell
            // acts as a later instance. Under an ordinary account ReadCommandLine then returns
            // false.
            using (new Mutex(false, MutexName))
            {
                FirstInstance.Set();
                try
                {
                    Assert.Equal(WindowsIdentity.GetCurrent().IsSystem, new ShellViewModel().ReadCommandLine(new[] { "exe", "-o", "a.tif" }));
                }
                finally
                {
                    FirstInstance.Release();
                }
            }
        }
    }
}
