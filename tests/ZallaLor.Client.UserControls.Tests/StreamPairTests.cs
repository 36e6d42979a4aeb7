/*
 * Checks StreamPair. A destination pair is opened over a file name pair and written, then a source
 * pair is opened over the same names and read back. GetFileMode turns each existing-file action
 * into a FileMode. StreamOrNamePair must reject any value that is neither a name nor a stream.
 */
using System;
using System.IO;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.UserControls.Helpers;
using Xunit;

namespace ZallaLor.Client.UserControls.Tests
{
    public class StreamPairTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, and
        /// Dispose removes it recursively.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public StreamPairTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void DestinationWrittenThenReadBackAsSource()
        {
            var name = new NamePair { Doc = Path.Combine(_folder, "a.pdf") };
            // The existing content is longer than what is written next, so the length check below
            // proves OverWrite truncates the file.
            File.WriteAllText(name.Doc, "older and longer");

            // Disposing the destination flushes and closes it before the same file is opened again
            // as a source.
            using (var destination = StreamPair.CreateDestinationFileStreamPair(name, FileExistsAction.OverWrite))
            {
                destination.Doc.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }

            using (var source = StreamPair.CreateSourceFileStreamPair(name))
            {
                Assert.Equal(3, source.Doc.Length);
                Assert.Equal(1, source.Doc.ReadByte());
            }
        }

        [Fact]
        public void AnExistingFileIsNotReplacedUnlessOverwriting()
        {
            Assert.Equal(FileMode.Create, StreamPair.GetFileMode(FileExistsAction.OverWrite));
            Assert.Equal(FileMode.CreateNew, StreamPair.GetFileMode(FileExistsAction.SaveWithIndex));
            Assert.Equal(FileMode.CreateNew, StreamPair.GetFileMode(FileExistsAction.AutoGenerateFileName));
            // No action given is treated like the non-overwriting cases: an existing file makes
            // the open fail.
            Assert.Equal(FileMode.CreateNew, StreamPair.GetFileMode(null));
            // Abort has no file mode, so it is rejected instead of being mapped.
            Assert.Throws<ArgumentOutOfRangeException>(() => StreamPair.GetFileMode(FileExistsAction.Abort));
        }

        [Fact]
        public void OnlyNamesAndStreamsArePaired()
        {
            // An int is neither a file name nor a stream.
            Assert.Throws<ArgumentException>(() => new StreamOrNamePair(42));
        }
    }
}
