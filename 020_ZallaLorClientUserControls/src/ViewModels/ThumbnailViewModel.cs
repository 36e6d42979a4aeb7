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
    }
}
