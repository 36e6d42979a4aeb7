/*
 * Represents one page thumbnail of a Document. The runtime constructor subscribes to the event
 * aggregator and marks the item busy, and OnViewLoaded fetches the thumbnail once the view
 * appears; a shared semaphore lets at most two fetches run at a time across every instance. Size
 * comes from the requested height with a 9:12 width ratio, and subclasses can override GetHeight
 * and GetWidth. RawData lazily encodes the page bitmap as PNG, and Dispose unsubscribes and drops
 * the image.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.ViewModels
{
	public class ThumbnailViewModelBase : Screen , IDisposable
	{
		public const int ThumbnailHeight = 120;
		public const int ThumbMargin = 12;

		/// <summary>
		/// Static, so the limit of two concurrent GetThumbnailAsync calls holds across all
		/// thumbnails; a third view waits in WaitAsync until one of them releases.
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
		private string _caption;
		private byte[] _rawData;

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
			EventAggregator.Subscribe(this);

			IntHeight = thumbnailHeight;
			// Width is three quarters of height: a height of 120 gives 90, matching the
			// design-time values.
			IntWidth = IntHeight*9/12;

			WindowManager = Caliburn.Micro.IoC.Get<IWindowManager>();
			// Stays true until OnViewLoaded stores the thumbnail; if the fetch throws, IsBusy
			// stays true while the finally block still releases the semaphore.
			IsBusy = true;
		}

		protected override async void OnViewLoaded(object view)
		{
			// Skips the fetch when a thumbnail already exists (for example one handed over by
			// Copy) or there is no document, so loading the view again does not fetch again.
			if (_thumbnail == null && _document != null)
			{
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

		/// <summary>
		/// The page image as encoded bytes: set for pages made in the workspace (a blank page), else read
		/// once from the document's page.
		/// </summary>
		public byte[] RawData
		{
			// ??= keeps only a non-null result, so a page that yields no bitmap is read again on
			// every get.
			get { return _rawData ??= ReadPageData(); }
			set { _rawData = value; }
		}

		private byte[] ReadPageData()
		{
			if (_document == null)
				return null;
			// Blocks on the async bitmap call until it completes, then saves the bitmap as PNG.
			using (var bitmap = _document.GetBitmapImageAsync(PageNumber).GetAwaiter().GetResult())
			using (var stream = new MemoryStream())
			{
				if (bitmap == null)
					return null;
				bitmap.Save(stream, ImageFormat.Png);
				return stream.ToArray();
			}
		}

		/// <summary>The pending composition step of the page (null: none).</summary>
		public virtual CompositionActionType? CompositionAction { get; set; }

		/// <summary>The page as a new composition page (a copy, so the source stays in its own list).</summary>
		public virtual CompositionThumbnailViewModel Copy()
		{
			// Passes _caption rather than Caption, so a copy with no explicit caption still falls
			// back to the document's file name; handing over the thumbnail makes the copy's
			// OnViewLoaded skip its fetch.
			return new CompositionThumbnailViewModel(Document, PageNumber, (int)IntHeight, EventAggregator, PageNumber) { Caption = _caption, Thumbnail = Thumbnail };
		}

		// Where the page came from and what it holds; carried over when the composition is rebuilt.
		public bool IsStateMashine { get; set; }
		public bool IsScanning { get; set; }
		public bool IsShipment { get; set; }
		public bool IsSignature { get; set; }
		public System.Drawing.Bitmap OriginalImage { get; set; }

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
			// The selection frame is 6 larger than the thumbnail in each direction, e.g. 90×120
			// gives 96×126.
			get { return Height + 6; }
		}

		public double SelectionWidth
		{
			get { return Width + 6; }
		}

		public void Dispose()
		{
			EventAggregator.Unsubscribe(this);
			Thumbnail = null;
		}
	}
}
