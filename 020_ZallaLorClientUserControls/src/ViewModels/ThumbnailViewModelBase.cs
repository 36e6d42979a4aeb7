using System;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.ViewModels
{
	/// <summary>
	/// Page thumbnail item. Size comes from the requested height, and subclasses can override
	/// GetHeight and GetWidth.
	/// </summary>
	public class ThumbnailViewModelBase : Screen , IDisposable
	{
		public const int ThumbnailHeight = 120;
		public const int ThumbMargin = 12;

		/// <summary>
		/// Shared by every thumbnail instance, so at most two page thumbnails are fetched at once
		/// across the whole list; the other views wait asynchronously until a slot is freed.
		/// </summary>
		private static readonly System.Threading.SemaphoreSlim Semaphore = new System.Threading.SemaphoreSlim(2,2);

		protected double IntHeight;
		protected double IntWidth;

		protected IEventAggregator EventAggregator;
		protected IWindowManager WindowManager;

		private readonly Document _document;
		private bool _isBusy;
		private bool _isSelected;
		private ImageSource _thumbnail;
		private int _pageNumber;

		/// <summary>Used for design time data.</summary>
		public ThumbnailViewModelBase()
		{
			IntHeight = 120d;
			IntWidth = 0.75*120d;
		}

		/// <summary>Used for actual runtime.</summary>
		public ThumbnailViewModelBase(Document document, int pageNumber, int thumbnailHeight, IEventAggregator eventAggregator)
		{
			_document = document;
			PageNumber = pageNumber;
			EventAggregator = eventAggregator;
			// Subscribing lets the aggregator hold this instance. Dispose unsubscribes so it can
			// be released.
			EventAggregator.Subscribe(this);

			IntHeight = thumbnailHeight;
			// Width is three quarters of the height, the same ratio as the design-time values. For
			// example, a height of 120 gives a width of 90.
			IntWidth = IntHeight*9/12;

			WindowManager = Caliburn.Micro.IoC.Get<IWindowManager>();
			IsBusy = true;
		}

		protected override async void OnViewLoaded(object view)
		{
			// Loads only once: a view that is reloaded after its thumbnail is set does not queue
			// another fetch. Design-time instances have no document and skip loading.
			if (_thumbnail == null && _document != null)
			{
				// The release in the finally block frees the slot even when GetThumbnailAsync
				// throws. Otherwise each failed load would permanently shrink the pool. On failure
				// IsBusy stays true.
				await Semaphore.WaitAsync();
				try
				{
					Thumbnail = await _document.GetThumbnailAsync(PageNumber, cache: true);
					IsBusy = false;
				}
				finally
				{
					Semaphore.Release();
				}
			}
		}

		public Document Document
		{
			get { return _document; }
		}

		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				_isBusy = value;
				NotifyOfPropertyChange(() => IsBusy);
			}
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				NotifyOfPropertyChange(() => IsSelected);
			}
		}

		public ImageSource Thumbnail
		{
			get { return _thumbnail; }
			set
			{
				_thumbnail = value;
				NotifyOfPropertyChange(() => Thumbnail);
			}
		}

		public int PageNumber
		{
			get { return _pageNumber; }
			set
			{
				_pageNumber = value;
				NotifyOfPropertyChange(() => PageNumber);
			}
		}

		public double Height
		{
			get { return GetHeight(); }
		}

		public double Width
		{
			get { return GetWidth(); }
		}

		protected virtual double GetHeight()
		{
			return IntHeight;
		}

		protected virtual double GetWidth()
		{
			return IntWidth;
		}

		public double SelectionHeight
		{
			// The selection frame is 6 units larger than the thumbnail, so a 120 high thumbnail
			// gets a 126 high frame.
			get { return Height + 6; }
		}

		public double SelectionWidth
		{
			get { return Width + 6; }
		}

		public void Dispose()
		{
			EventAggregator.Unsubscribe(this);
			// Dropping the image lets the bitmap be collected once the item is gone.
			Thumbnail = null;
		}
	}
}
