using Caliburn.Micro;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// A page of the composition: a document page (or a blank/splitter page without a document) with
    /// the number it shows in the composition. Deleting marks it Deleted and publishes DeletePageEvent;
    /// undo restores its type and publishes UndoDeletePageEvent.
    /// </summary>
    public class CompositionThumbnailViewModel : ThumbnailViewModelBase
    {
        private CompositionType _compositionType;
        private CompositionType _typeBeforeDelete;
        private int _displayPageNumber;
        private string _caption;

        public CompositionThumbnailViewModel(Document document, int pageNumber, int thumbnailHeight, IEventAggregator eventAggregator, int displayPageNumber)
            : base(document, pageNumber, thumbnailHeight, eventAggregator)
        {
            DisplayPageNumber = displayPageNumber;
            if (document == null)
                IsBusy = false;
        }

        public CompositionThumbnailViewModel(CompositionThumbnailViewModel source)
            : this(source.Document, source.PageNumber, (int)source.IntHeight, source.EventAggregator, source.DisplayPageNumber)
        {
            CompositionType = source.CompositionType;
            IsBlank = source.IsBlank;
            BlankPageIsDeletable = source.BlankPageIsDeletable;
            Caption = source.Caption;
            Thumbnail = source.Thumbnail;
        }

        public CompositionType CompositionType
        {
            get { return _compositionType; }
            set
            {
                _compositionType = value;
                NotifyOfPropertyChange(() => CompositionType);
                NotifyOfPropertyChange(() => IsDeleted);
            }
        }

        public bool IsDeleted => CompositionType == CompositionType.Deleted;

        public bool IsBlank { get; set; }

        public bool BlankPageIsDeletable { get; set; } = true;

        public int DisplayPageNumber
        {
            get { return _displayPageNumber; }
            set
            {
                _displayPageNumber = value;
                NotifyOfPropertyChange(() => DisplayPageNumber);
            }
        }

        /// <summary>Defaults to the document's file name.</summary>
        public string Caption
        {
            get { return _caption ?? Document?.FileName; }
            set
            {
                _caption = value;
                NotifyOfPropertyChange(() => Caption);
            }
        }

        public void Delete()
        {
            if (IsDeleted || (IsBlank && !BlankPageIsDeletable))
                return;
            _typeBeforeDelete = CompositionType;
            CompositionType = CompositionType.Deleted;
            EventAggregator.PublishOnUIThread(new DeletePageEvent(this));
        }

        public void UndoDelete()
        {
            if (!IsDeleted)
                return;
            CompositionType = _typeBeforeDelete;
            EventAggregator.PublishOnUIThread(new UndoDeletePageEvent(this));
        }
    }
}
