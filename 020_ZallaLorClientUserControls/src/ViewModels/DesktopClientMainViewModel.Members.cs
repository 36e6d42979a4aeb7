using System.Threading.Tasks;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // Members the toolbar handler (.11) calls and no piece holds, written from their callers.
    public partial class DesktopClientMainViewModel
    {
        private async Task ScanAsync(string scanProfile)
        {
            _twain ??= new Twain(_eventAggregator, _inputSettings);
            await _twain.ScanDocument(scanProfile);
        }

        // The manager adds the picked files to the repository, whose events list them here.
        private async Task OpenFileAsync()
        {
            await _documentManager.OpenDocumentAsync(_inputSettings.LastDirectory, _thumbnailScale);
        }
    }
}
