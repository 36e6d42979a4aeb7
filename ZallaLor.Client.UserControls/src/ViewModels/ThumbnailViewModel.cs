using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using Caliburn.Micro;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Settings;

namespace ZallaLor.Client.UserControls.ViewModels
{
    [ExcludeFromCodeCoverage]
    [Export(typeof (ThumbnailViewModel))]
    public class ThumbnailViewModel : ThumbnailViewModelBase
    {
        /// <summary>Thumbnail height of scale 1; a document's thumbnails are InitialSize * scale high.</summary>
        public const int InitialSize = 47;

        public ThumbnailViewModel() { }

        public int Size => (int)IntHeight;
        public System.Windows.Media.SolidColorBrush ThemeColor => Global.NewBlue;

        public ThumbnailViewModel([Import] Document document, [Import] int pageNumber,
                                  [Import] int thumbnailHeight, [Import] IEventAggregator eventAggregator)
            : base(document, pageNumber, thumbnailHeight, eventAggregator)
        {
        }

        /// <summary>The edits made on the page that its data does not hold yet.</summary>
        public ImageActionHistory ActionHistory { get; } = new ImageActionHistory();

        public int DisplayPageNumber { get; set; }

        public int OriginalDocumentPageNumber { get; set; }

        private string _thumbnailPath;

        /// <summary>The image file the thumbnail is read from; it is read at once, so the file may go afterwards.</summary>
        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set
            {
                _thumbnailPath = value;
                var image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.DecodePixelHeight = Size;
                image.UriSource = new System.Uri(value);
                image.EndInit();
                image.Freeze();
                Thumbnail = image;
                IsBusy = false;
            }
        }
    }
}
