/*
 * Exposes a scanner source's manufacturer, name and product family as bindable strings and keeps
 * the Source object itself in SourceInfo. The runtime constructor copies the three values once, so
 * later changes on the source are not reflected. Each setter returns early on an equal value, so
 * the view is notified only of real changes.
 */
using Caliburn.Micro;
using ZallaLor.Client.Common;

namespace ZallaLor.Client.UserControls.ViewModels
{
	public class TwainSourceViewModel : Screen
	{
		private readonly Source _sourceInfo;
		private string _sourceManufacturer;
		private string _sourceName;
		private string _sourceProductFamily;

		/// <summary>Used for design time data.</summary>
		public TwainSourceViewModel()
		{
		}

		/// <summary>Used for actual runtime.</summary>
		public TwainSourceViewModel(Source sourceInfo)
		{
			_sourceInfo = sourceInfo;
			SourceManufacturer = sourceInfo.Manufacturer;
			SourceName = sourceInfo.Name;
			SourceProductFamily = sourceInfo.ProductFamily;
		}

		public Source SourceInfo
		{
			get { return _sourceInfo; }
		}

		public string SourceManufacturer
		{
			get { return _sourceManufacturer; }
			set
			{
				if (_sourceManufacturer == value)
					return;

				_sourceManufacturer = value;
				NotifyOfPropertyChange(() => SourceManufacturer);
			}
		}

		public string SourceName
		{
			get { return _sourceName; }
			set
			{
				if (_sourceName == value)
					return;

				_sourceName = value;
				NotifyOfPropertyChange(() => SourceName);
			}
		}

		public string SourceProductFamily
		{
			get { return _sourceProductFamily; }
			set
			{
				if (_sourceProductFamily == value)
					return;

				_sourceProductFamily = value;
				NotifyOfPropertyChange(() => SourceProductFamily);
			}
		}
	}
}
