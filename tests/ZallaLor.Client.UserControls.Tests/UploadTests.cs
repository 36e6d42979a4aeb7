using System;
using System.IO;
using System.Threading.Tasks;
using Xunit;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.Tests
{
    /// <summary>
    /// The upload to a folder (UploadDocumentViewModel.DoSuffixesAndUpload) opens its target through
    /// UniqueFilenameBuilder. The upload view models themselves don't run under Mono: the template they read
    /// (ZallaLor.Client.Settings's QualetoTemplateBase) holds a WPF Color and the entry an ImageSource.
    /// </summary>
    public class UploadTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "uc-upload-" + Guid.NewGuid().ToString("N"));

        public UploadTests() => Directory.CreateDirectory(_folder);

        public void Dispose() => Directory.Delete(_folder, true);

        [Fact]
        public void AnExistingNameGetsTheNextFreeIndex()
        {
            File.WriteAllText(Path.Combine(_folder, "invoice.pdf"), "first");

            var (streams, existing) = UniqueFilenameBuilder.CreateDestinationFileStreams(_folder, "invoice", new NamePair { Doc = ".pdf" }, null);
            using (streams)
            {
                Assert.Equal(Path.Combine(_folder, "invoice (1).pdf"), ((FileStream)streams.Doc).Name);
                Assert.Null(existing);
            }
            Assert.Equal("first", File.ReadAllText(Path.Combine(_folder, "invoice.pdf")));
        }

        // A name too long for the file system fails at once: every next name tried is longer still.
        [Fact]
        public void ANameTooLongFailsAtOnce()
        {
            var upload = Task.Run(() => UniqueFilenameBuilder.CreateDestinationFileStreams(_folder, new string('a', 300), new NamePair { Doc = ".pdf" }, null));

            Assert.True(((IAsyncResult)upload).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.IsType<CreateUniqueFileStreamException>(upload.Exception?.InnerException);
        }
    }
}
