/*
 * Backs the input page of the settings screen: it lists TWAIN scan sources, reads the chosen
 * source's capabilities into option lists, edits hot folders and the excluded extensions and
 * files, and writes everything back to the injected IInputSettings on Save. The source list is
 * read on a worker thread and cached in static fields, so later instances reuse it until
 * ReloadTwainSources clears the loaded flag. Choosing a source opens it, reads each capability
 * into _capValues, and then refills the six option lists from that table. Initialise copies stored
 * values into the bindable properties, and Save copies them back and persists them through two
 * paths.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Packaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Saraff.Twain;
using ZallaLor.Client.Common;
using ZallaLor.Client.Networking;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Common;
using ZallaLor.SystemTypes;
using ServiceStack;

#endregion

namespace ZallaLor.Client.UserControls.ViewModels
{
	public class SettingsInputViewModel : SettingsViewModelBase, IInputSettingsScreen
	{
		private bool _isOutlookInstalled = default(bool);


		public bool IsOutlookInstalled {
			get => _isOutlookInstalled;
			set => _isOutlookInstalled = value;
		}

		/// <summary>
		/// Only the injecting constructor creates these commands; the parameterless one leaves them
		/// null.
		/// </summary>
		public ICommand AddFolderCommand { get; }
		public ICommand DeleteFolderCommand { get; }
		/// <summary>
		/// UI copy of the cached source list; LoadSources clears it and refills it.
		/// </summary>
		public BindableCollection<TwainSourceViewModel> TwainSources { get; }

		/// <summary>
		/// A new brush is built from the current theme color on every read.
		/// </summary>
		public static SolidColorBrush ThemeColor => new SolidColorBrush(ClientSettingsHelper.GetThemeColor());

		public IObservableCollection<string> SizesList { get; set; }

		public IObservableCollection<string> ResolutionsList { get; set; }

		public IObservableCollection<string> SidesList { get; set; }
		public IObservableCollection<string> ColorsList { get; set; }
		public IObservableCollection<string> ScanTypesList { get; set; }
		public IObservableCollection<string> OrientationsList { get; set; }

		private readonly IInputSettings _inputSettings;

		private readonly IPersistence<IInputSettings> _inputSettingsPersistence;

		/// <summary>
		/// Shared by every instance: the source list read from the TWAIN manager, and whether that
		/// read succeeded. LoadTwianSources fills both and ReloadTwainSources resets the flag.
		/// </summary>
		private static List<TwainSourceViewModel> _twainSourcesList;
		private static bool _isTwainSourcesLoaded;
		/// <summary>
		/// Last values read from the selected source, keyed by capability; null means the
		/// capability was not read or the read failed. _GetCapsCore writes it and SetCapabilities
		/// turns it into the option lists.
		/// </summary>
		private Dictionary<TwCap, Saraff.Twain.Twain32.Enumeration> _capValues;
		private HotFolder _selectedHotFolder;
		private ObservableCollection<HotFolder> _hotFolders;
		private string _newHotFolderName;
		private bool _isBusy;
		private bool _autoSelectTwainSourceEnabled;
		private bool _suppressDriverUi;
		private TwainSourceViewModel _selectedSource;
		private bool _defaultOrScanProfiles;
		private bool _useDeviceCapabilities;
		private bool _useAdf;
		private string _excludedExtensions;
		private string _excludedFiles;

		/// <summary>
		/// Used without injected settings: it sets up only the empty lists and the capability
		/// table, creates no commands and starts no source loading.
		/// </summary>
		public SettingsInputViewModel()
		{
			TwainSources = new BindableCollection<TwainSourceViewModel>();
			SizesList = new BindableCollection<string>();
			ResolutionsList = new BindableCollection<string>();
			SidesList = new BindableCollection<string>();
			ColorsList = new BindableCollection<string>();
			ScanTypesList = new BindableCollection<string>();
			OrientationsList = new BindableCollection<string>();
			var capValues = new Dictionary<TwCap, Saraff.Twain.Twain32.Enumeration> {
				[TwCap.DuplexEnabled] = null,
				[TwCap.FeederEnabled] = null,
				[TwCap.SupportedSizes] = null,
				[TwCap.ImageFileFormat] = null,
				[TwCap.Orientation] = null,
				[TwCap.XResolution] = null,
				[TwCap.FeederLoaded] = null,
				[TwCap.IPixelType] = null,
			};
			_capValues = capValues;
			_excludedExtensions = string.Empty;
		}

		public SettingsInputViewModel(
			IEventAggregator eventAggregator,
			IInputSettings inputSettings,
			IPersistence<IInputSettings> inputSettingsPersistence)
			: base(eventAggregator)
		{
			TwainSources = new BindableCollection<TwainSourceViewModel>();
			SizesList = new BindableCollection<string>();
			ResolutionsList = new BindableCollection<string>();
			SidesList = new BindableCollection<string>();
			ColorsList = new BindableCollection<string>();
			ScanTypesList = new BindableCollection<string>();
			OrientationsList = new BindableCollection<string>();
			var capValues = new Dictionary<TwCap, Saraff.Twain.Twain32.Enumeration> {
				[TwCap.DuplexEnabled] = null,
				[TwCap.FeederEnabled] = null,
				[TwCap.SupportedSizes] = null,
				[TwCap.ImageFileFormat] = null,
				[TwCap.Orientation] = null,
				[TwCap.XResolution] = null,
				[TwCap.FeederLoaded] = null,
				[TwCap.IPixelType] = null
			};
			_capValues = capValues;
			_excludedExtensions = string.Empty;

			_inputSettings = inputSettings;
			_inputSettingsPersistence = inputSettingsPersistence;
			ClientSettingsHelper.AddThemeColor(this, EventAggregator);
			AddFolderCommand = new DelegateCommand(AddFolder);
			DeleteFolderCommand = new DelegateCommand(DeleteFolder);
			// Started without awaiting, so any exception LoadSources ends with stays in the
			// discarded task. When the static cache is already filled, LoadSources finishes before
			// this call returns, so the stored source may already be selected before the block
			// below restores its scan values.
			_ = LoadSources();

			// The scan values are restored only when both the suppressed driver UI and device
			// capabilities were stored. The return skips the ADF branch, so UseAdf ends false in
			// this case.
			if (_inputSettings != null && _inputSettings.SuppressDriverUi && _inputSettings.UseDeviceCapabilities)
			{
				UseDeviceCapabilities = true;
				SelectedSize = _inputSettings.ScanSize;
				SelectedResolution = _inputSettings.ScanResolution;
				SelectedType = _inputSettings.ScanType;
				SelectedOrientation = _inputSettings.ScanOrientation;
				DefaultOrScanProfiles = _inputSettings.DefaultOrScanProfiles;
				SelectedSides = _inputSettings.ScanSides;
				SelectedColor = _inputSettings.ScanColor;
				UseAdf = false;
				return;
			}

			// ADF mode is restored only when device capabilities were not; with neither stored,
			// both flags keep their default of false.
			if (_inputSettings != null && _inputSettings.SuppressDriverUi && _inputSettings.UseADF)
			{
				UseAdf = true;
				UseDeviceCapabilities = false;
			}
		}

		/// <summary>
		/// Matches by exact, case-sensitive name against the stored settings' folders, and a null
		/// folder list counts as no match. Save calls this after replacing that list, so it sees
		/// only the folders added earlier in the same Save.
		/// </summary>
		private bool Exist(string folderName)
		{
			var item = _inputSettings.HotFolders?.FirstOrDefault(x => x.HotFolderName == folderName);
			return item != null;
		}

		private void AddFolder(object obj)
		{
			ShowCreatePrompt();
		}

		private void ShowCreatePrompt()
		{
			// Shows a name prompt over this view and passes the entered text to CreateNewHotFolder
			// as its callback.
			Input.PromptEx(
				View,
				Localization.Resources.Dialogs.NewHotFolder,
				string.Empty,
				CreateNewHotFolder);
		}

		private void CreateNewHotFolder(string result)
		{
			NewHotFolderName = result;
			if (HotFolders == null)
			{
				HotFolders = new ObservableCollection<HotFolder>();
			}

			// A null or empty name shows a warning and adds nothing.
			if (StringExtensions.IsNullOrEmpty(NewHotFolderName))
			{
				TelerikWindowManager.Alert(LanguageWindowsCommon.Instance.WarningError, Localization.Resources.Dialogs.EmptyName, Window.GetWindow(View));
				return;
			}

			// Names compare exactly, so "Scans" and "scans" count as different folders.
			var alreadyCreatedFolder = HotFolders.FirstOrDefault(x => x.HotFolderName == NewHotFolderName);

			if (alreadyCreatedFolder == null)
			{
				HotFolders.Add(new HotFolder(NewHotFolderName));
				NewHotFolderName = string.Empty;
			}
			else
			{
				TelerikWindowManager.Alert(LanguageWindowsCommon.Instance.WarningError, Localization.Resources.Dialogs.ThisFolderExist, Window.GetWindow(View));
			}
		}

		public HotFolder SelectedHotFolder
		{
			get => _selectedHotFolder;
			set
			{
				_selectedHotFolder = value;
				NotifyOfPropertyChange(() => SelectedHotFolder);
			}
		}

		/// <summary>
		/// Marks the page busy, which disables the source combo box, then refills TwainSources from
		/// the shared cache and reselects the stored source by name. If the cache is still null
		/// after loading, TwainSources stays empty.
		/// </summary>
		private async Task LoadSources()
		{
			IsBusy = true;
			try
			{
				await LoadTwianSources();
				TwainSources.Clear();
				if (_twainSourcesList != null)
				{
					foreach (var source in _twainSourcesList)
					{
						TwainSources.Add(source);
					}

					// A stored name with no match yields null, which the SelectedSource setter
					// accepts without reading any capabilities.
					if (_inputSettings.TwainSource != null)
					{
						SelectedSource = TwainSources.FirstOrDefault(x =>
							x.SourceName == _inputSettings.TwainSource);
					}
				}
			}
			finally
			{
				// Also when the stored source fails to open, so the source list is not left disabled.
				IsBusy = false;
			}
		}

		private void DeleteFolder(object o)
		{
			if (SelectedHotFolder == null)
				return;
			// The automatically loaded folder cannot be removed; the check compares exact names.
			if (SelectedHotFolder.HotFolderName == AutoLoadFolder)
			{
				return;
			}

			HotFolders.Remove(SelectedHotFolder);
		}

		public ObservableCollection<HotFolder> HotFolders
		{
			get => _hotFolders;
			set
			{
				_hotFolders = value;
				NotifyOfPropertyChange(() => HotFolders);
			}
		}
		public string NewHotFolderName
		{
			get => _newHotFolderName;
			set
			{
				_newHotFolderName = value;
				NotifyOfPropertyChange(() => NewHotFolderName);
			}
		}


		/// <summary>
		/// Clears the shared flag so the next LoadSources queries the TWAIN manager again, for this
		/// instance and for any later one.
		/// </summary>
		public void ReloadTwainSources()
		{
			_isTwainSourcesLoaded = false;
			_ = LoadSources();
		}

		/// <summary>
		/// Returns at once when the cache is filled. The TWAIN query runs on the thread pool. On an
		/// exception the flag stays false, so the next call tries again, and the previous list is
		/// kept.
		/// </summary>
		private async Task LoadTwianSources()
		{
			if (_isTwainSourcesLoaded) return;
			try
			{
				_twainSourcesList = await Task.Run(() => _GetSourcesCore());
				_isTwainSourcesLoaded = true;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns an empty hash for this page.
		/// </summary>
		protected override byte[] GetSettingsHash()
		{
			return Array.Empty<byte>();
		}

		/// <summary>
		/// Rebuilds the stored hot-folder list from HotFolders, then copies the source choice, scan
		/// mode and exclusions, and persists them. HotFolders must not be null here; Initialise
		/// creates it when it is missing.
		/// </summary>
		protected override void Save()
		{
			// The stored list is replaced rather than merged, so folders deleted on the page
			// disappear from the settings.
			_inputSettings.HotFolders = new ObservableCollection<HotFolderBase>();

			foreach (var folder in HotFolders)
			{
				// Because the list was just emptied, this branch runs only for a name already
				// added earlier in this loop. That entry then takes this folder's schedule, path,
				// delete and rename values.
				if (Exist(folder.HotFolderName))
				{
					var oldFolder =
						_inputSettings.HotFolders.FirstOrDefault(x => x.HotFolderName == folder.HotFolderName);

					if (oldFolder != null)
					{
						oldFolder.Daily = folder.Daily;
						oldFolder.DestinationPath = folder.DestinationPath;
						oldFolder.Weekly = folder.Weekly;
						oldFolder.Monthly = folder.Monthly;
						oldFolder.Delete = folder.Delete;
						oldFolder.Rename = folder.Rename;
					}
				}
				else
				{
					var actualHotFolder = new HotFolderBase
					{
						Daily = folder.Daily, 
						DestinationPath = folder.DestinationPath,
						Weekly = folder.Weekly,
						Monthly = folder.Monthly,
						Delete = folder.Delete,
						Rename = folder.Rename,
						HotFolderName = folder.HotFolderName,
						Scripts = folder.Scripts,
						IsEnabled = folder.IsEnabled,
						AutoLoadFolder = folder.AutoLoadFolder,
						AutoLoadFilter = folder.AutoLoadFilter
					};

					_inputSettings.HotFolders.Add(actualHotFolder);
				}
			}

			_inputSettings.AutoSelectTwainSourceEnabled = AutoSelectTwainSourceEnabled;

			_inputSettings.TwainSource = SelectedSource != null ? SelectedSource.SourceName :string.Empty;

			// With no cached sources nothing can be resolved, so the source name is cleared and
			// its id is set to 0.
			if (_twainSourcesList.IsNullOrEmpty())
			{
				_inputSettings.SourceId = 0;
				_inputSettings.TwainSource = string.Empty;
			}
			else
			{
				// Resolves the chosen name back to its cached entry. The stored id and name both
				// come from that entry's SourceInfo, replacing the display name set just above.
				_inputSettings.SourceId = string.IsNullOrEmpty(_inputSettings.TwainSource)
					? 0
					: _twainSourcesList.Find(new Predicate<TwainSourceViewModel>(x => x.SourceName ==
																					 _inputSettings.TwainSource)).SourceInfo.Id;

				_inputSettings.TwainSource = string.IsNullOrEmpty(_inputSettings.TwainSource)
					? string.Empty
					: _twainSourcesList.Find(new Predicate<TwainSourceViewModel>(x => x.SourceName == _inputSettings.TwainSource)).SourceInfo.Name;
			}
			
			_inputSettings.SuppressDriverUi = SuppressDriverUi;

			// When the driver UI is shown, neither branch runs, and the stored scan mode and scan
			// values keep what they held before.
			if (SuppressDriverUi && UseDeviceCapabilities)
			{
				_inputSettings.UseDeviceCapabilities = UseDeviceCapabilities;
				_inputSettings.ScanSize = SelectedSize;
				_inputSettings.ScanResolution = SelectedResolution;
				_inputSettings.ScanType = SelectedType;
				_inputSettings.ScanOrientation = SelectedOrientation;
				_inputSettings.DefaultOrScanProfiles = DefaultOrScanProfiles;
				_inputSettings.ScanSides = SelectedSides;
				_inputSettings.ScanColor = SelectedColor;
				_inputSettings.UseADF = false;
			}
			else if (SuppressDriverUi && UseAdf)
			{
				_inputSettings.UseDeviceCapabilities = false;
				_inputSettings.UseADF = true;
			}

			_inputSettings.OutlookPluginExcludedExtensions = ExcludedExtensions;
			_inputSettings.OutlookPluginExcludedFiles = ExcludedFiles;
			// Writes through both the helper and the injected persistence; the second write is
			// skipped when no persistence was injected.
			PersistHelper.SaveAboutUserSettings(_inputSettings);
			_inputSettingsPersistence?.Persist(_inputSettings);
		}

		/// <summary>
		/// Fills the page from the stored settings. Folders are copied into new HotFolder objects,
		/// so page edits reach the settings only when Save copies them back.
		/// </summary>
		protected override void Initialise()
		{
			if (HotFolders == null)
			{
				HotFolders = new ObservableCollection<HotFolder>();
			}

			if (_inputSettings?.HotFolders != null)
			{
				foreach (var item in _inputSettings.HotFolders)
				{
					var f = new HotFolder(item.HotFolderName) {
						Daily = item.Daily,
						DestinationPath = item.DestinationPath,
						Weekly = item.Weekly,
						Monthly = item.Monthly,
						Delete = item.Delete,
						Rename = item.Rename,
						Scripts = item.Scripts,
						IsEnabled = item.IsEnabled,
						AutoLoadFolder = item.AutoLoadFolder,
						AutoLoadFilter = item.AutoLoadFilter
					};
					HotFolders.Add(f);
				}
			}

			if (_inputSettings == null)
				return;
			
			// AutoSelectTwainSourceEnabled is set first because turning it off forces
			// SuppressDriverUi to false; setting SuppressDriverUi afterwards restores its stored
			// value.
			AutoSelectTwainSourceEnabled = _inputSettings.AutoSelectTwainSourceEnabled;
			SuppressDriverUi = _inputSettings.SuppressDriverUi;
			ExcludedExtensions = _inputSettings.OutlookPluginExcludedExtensions;
			ExcludedFiles = _inputSettings.OutlookPluginExcludedFiles;
		}

		/// <summary>
		/// A change notifies only TwainSourceComboBoxEnabled; setting the same value again raises
		/// nothing.
		/// </summary>
		public bool IsBusy
		{
			get => _isBusy;
			set
			{
				if (_isBusy == value)
					return;
				_isBusy = value;
				NotifyOfPropertyChange(()=>TwainSourceComboBoxEnabled);
			}
		}

		/// <summary>
		/// True only when no load is running and automatic source selection is on.
		/// </summary>
		public bool TwainSourceComboBoxEnabled
		{
			get
			{
				if (IsBusy)
				{
					return false;
				}
				return _autoSelectTwainSourceEnabled;
			}
		}

		public bool AutoSelectTwainSourceEnabled
		{
			get => _autoSelectTwainSourceEnabled;
			set
			{
				_autoSelectTwainSourceEnabled = value;
				// Turning automatic selection off also turns off the suppressed driver UI, which
				// publishes the source event when a source is selected.
				if (!value)
				{
					SuppressDriverUi = false;
				}
				NotifyOfPropertyChange(() => AutoSelectTwainSourceEnabled);
				NotifyOfPropertyChange(() => TwainSourceComboBoxEnabled);
			}
		}

		/// <summary>
		/// Every set publishes the selected source's name with the new flag, even when the value is
		/// unchanged.
		/// </summary>
		public bool SuppressDriverUi
		{
			get => _suppressDriverUi;
			set
			{
				_suppressDriverUi = value;
				if (SelectedSource != null)
				{
					EventAggregator.PublishOnUIThreadAsync(new SelectedTwainSourceEventArgs(SelectedSource.SourceName, _suppressDriverUi));
				}
				// When turned on, the device-capability flag is reloaded from the stored settings.
				// UseAdf stays on if it was stored, or is turned on when neither mode is active.
				// Example: both stored flags false and UseAdf false gives UseDeviceCapabilities
				// false and UseAdf true.
				if (_suppressDriverUi)
				{
					UseDeviceCapabilities = _inputSettings.UseDeviceCapabilities;
					UseAdf = _inputSettings.UseADF
							 || (!UseDeviceCapabilities && !UseAdf);
				}

				NotifyOfPropertyChange(() => SuppressDriverUi);
			}
		}
		public TwainSourceViewModel SelectedSource
		{
			get => _selectedSource;
			set
			{
				// The value is stored even when it is null, but null or an unchanged value stops
				// here without notifying or reading capabilities.
				bool isSelectedSourceChanged = _selectedSource != value;

				_selectedSource = value;

				if (_selectedSource == null || !isSelectedSourceChanged)
				{
					return;
				}
				
				NotifyOfPropertyChange(() => SelectedSource);
				NotifyOfPropertyChange(() => DefaultOrScanProfilesCaption);

				// Opens the source and reads its capabilities synchronously. On failure that
				// method clears the selection and the lists and rethrows, so the steps below do
				// not run.
				_GetCapsCore(SelectedSource.SourceInfo);

				// Choosing a source other than the stored one clears the selected scan values; the
				// stored source keeps them.
				if (value.SourceName != _inputSettings.TwainSource)
				{
					ClearSelectedCapabilities();
				}

				// Lists are emptied before refilling because SetCapabilitySettings only appends.
				ClearLists();
				SetCapabilities();
			}
		}

		private void ClearLists()
		{
			SizesList?.Clear();
			ResolutionsList?.Clear();
			SidesList?.Clear();
			ColorsList?.Clear();
			ScanTypesList?.Clear();
			OrientationsList?.Clear();
		}

		/// <summary>
		/// FeederEnabled and FeederLoaded are kept in the table but have no list.
		/// </summary>
		private void SetCapabilities()
		{
			SetCapabilitySettings(SizesList, _capValues[TwCap.SupportedSizes]);
			SetCapabilitySettings(ResolutionsList, _capValues[TwCap.XResolution]);
			SetCapabilitySettings(SidesList, _capValues[TwCap.DuplexEnabled]);
			SetCapabilitySettings(ColorsList, _capValues[TwCap.IPixelType]);
			SetCapabilitySettings(ScanTypesList, _capValues[TwCap.ImageFileFormat]);
			SetCapabilitySettings(OrientationsList, _capValues[TwCap.Orientation]);
		}

		private void ClearCapabilities()
		{
			_capValues[TwCap.DuplexEnabled] = null;
			_capValues[TwCap.FeederEnabled] = null;
			_capValues[TwCap.SupportedSizes] = null;
			_capValues[TwCap.ImageFileFormat] = null;
			_capValues[TwCap.Orientation] = null;
			_capValues[TwCap.XResolution] = null;
			_capValues[TwCap.FeederLoaded] = null;
			_capValues[TwCap.IPixelType] = null;
		}

		/// <summary>
		/// Also resets DefaultOrScanProfiles to false.
		/// </summary>
		private void ClearSelectedCapabilities()
		{
			SelectedSize = string.Empty;
			SelectedType = string.Empty;
			SelectedOrientation = string.Empty;
			SelectedColor = string.Empty;
			DefaultOrScanProfiles = false;
			SelectedResolution = string.Empty;
			SelectedSides = string.Empty;
		}

		/// <summary>
		/// Fills the collection with custom formatted values from the current capability settings.
		/// </summary>
		/// <param name="collection">Collection is filled and displayed as a list of values.</param>
		/// <param name="cap">Capability settings.</param>
		private static void SetCapabilitySettings(System.Collections.Generic.ICollection<string> collection,
			Saraff.Twain.Twain32.Enumeration cap)
		{
			// The null check sits in the loop condition, so a capability that was not read adds
			// nothing and leaves the list as it is.
			for (var i = 0;
				cap != null && i < cap.Count;
				i++)
			{
#pragma warning disable MA0003 // Add parameter name to improve readability
				collection.Add(cap[i].ToString());
#pragma warning restore MA0003 // Add parameter name to improve readability
			}
		}

		/// <summary>
		/// Publishes the selected source and the driver-UI flag as a side effect each time it runs,
		/// which includes every read of DefaultOrScanProfilesCaption. Returns true when the
		/// source's name is a key in either profile table.
		/// </summary>
		private bool CanLoadProfiles()
		{
			if (SelectedSource == null)
				return false;

			EventAggregator.PublishOnUIThreadAsync(new SelectedTwainSourceEventArgs(SelectedSource.SourceName,
				_suppressDriverUi));
			return TwainProfileManager.TwainProfiles.Keys.Contains(SelectedSource.SourceName)
				   || TwainProfileManager.KyoceraTwainProfiles.Keys.Contains(SelectedSource.SourceName);
		}

		/// <summary>
		/// Builds one entry per source the TWAIN manager reports, using the loop index as the id
		/// and marking the default index; no entry is marked enabled. An exception stops the loop
		/// and is swallowed, so the list holds the sources read before it.
		/// </summary>
		private List<TwainSourceViewModel> _GetSourcesCore()
		{
			var result = new List<TwainSourceViewModel>();
			TwainExtensions.Invoke((twain) =>
			{
				try
				{
					for (var i = 0; i < twain.SourcesCount; i++)
					{
						var source = new Source();
						source.Id = i;
						source.Name = twain.GetSourceProductName(i);
						source.ProductFamily = twain.GetSourceProductFamily(i);
						source.Manufacturer = twain.GetSourceManufacturer(i);
						source.IsSourceEnabled = false;
						source.IsDefault = twain.DefaultSourceIndex == i;

						result.Add(new TwainSourceViewModel(source));
					}
				}
				catch (Exception)
				{
				}
			});
			return result;
		}

		/// <summary>
		/// Each capability is read in its own try, so one the driver rejects leaves its entry null
		/// and its list cleared while the others still load. A failure to select or open the source
		/// reaches the outer catch, which clears lists, capabilities, selected values and the
		/// selection, then rethrows. Setting SelectedSource to null there stores null without a
		/// change notification. The twain instance is disposed when the lambda ends.
		/// </summary>
		private void _GetCapsCore(Source source)
		{
			TwainExtensions.Invoke((twain) =>
			{using (twain)
			{
				try
				{
					twain.SourceIndex = source.Id;
					twain.OpenDataSource();
					try
					{
						// Duplex and feeder are read together, so a failure in either one nulls
						// both.
						_capValues[TwCap.DuplexEnabled] = twain.Capabilities.DuplexEnabled.Get();
						_capValues[TwCap.FeederEnabled] = twain.Capabilities.FeederEnabled.Get();
					}
					catch (Exception)
					{
						_capValues[TwCap.DuplexEnabled] = null;
						_capValues[TwCap.FeederEnabled] = null;
						SidesList.Clear();
					}

					try
					{
						_capValues[TwCap.SupportedSizes] = twain.Capabilities.SupportedSizes.Get();
					}
					catch (Exception)
					{
						_capValues[TwCap.SupportedSizes] = null;
						SizesList.Clear();
					}

					try
					{
						_capValues[TwCap.Orientation] = twain.Capabilities.Orientation.Get();
					}
					catch (Exception)
					{
						_capValues[TwCap.Orientation] = null;
						OrientationsList.Clear();
					}

					try
					{
						_capValues[TwCap.IPixelType] = twain.Capabilities.PixelType.Get();
					}
					catch (Exception)
					{
						_capValues[TwCap.IPixelType] = null;
						ColorsList.Clear();
					}

					try
					{
						_capValues[TwCap.XResolution] = twain.Capabilities.XResolution.Get();
					}
					catch (Exception)
					{
						_capValues[TwCap.XResolution] = null;
						ResolutionsList.Clear();
					}

					try
					{
						_capValues[TwCap.ImageFileFormat] = twain.Capabilities.ImageFileFormat.Get();
					}
					catch (Exception)
					{
						_capValues[TwCap.ImageFileFormat] = null;
						ScanTypesList.Clear();
					}
				}
				catch (Exception)
				{
					ClearLists();
					ClearCapabilities();
					ClearSelectedCapabilities();
					SelectedSource = null;
					throw;
				}
			}});
		}

		public bool DefaultOrScanProfiles
		{
			get => _defaultOrScanProfiles;
			set
			{
				_defaultOrScanProfiles = value;
				NotifyOfPropertyChange(() => DefaultOrScanProfiles);
			}
		}

		public bool UseDeviceCapabilities
		{
			get => _useDeviceCapabilities;
			set
			{
				_useDeviceCapabilities = value;
				NotifyOfPropertyChange(() => UseDeviceCapabilities);
			}
		}

		public bool UseAdf
		{
			get => _useAdf;
			set
			{
				_useAdf = value;
				NotifyOfPropertyChange(() => UseAdf);
			}
		}

		/// <summary>
		/// Plain auto-properties: setting them raises no change notification.
		/// </summary>
		public string SelectedSize { get; set; }
		public string SelectedResolution { get; set; }
		public string SelectedOrientation { get; set; }
		public string SelectedSides { get; set; }
		public string SelectedColor { get; set; }
		public string SelectedType { get; set; }

		public string ExcludedExtensions
		{
			get => _excludedExtensions;
			set
			{
				// The equality check runs before null becomes empty, so setting null while the
				// value is empty still stores empty and notifies. Every extension flag is notified
				// because each reads its state from this string.
				if (_excludedExtensions == value)
					return;

				_excludedExtensions = value ?? string.Empty;

				NotifyOfPropertyChange(() => ExcludedExtensions);
				NotifyOfPropertyChange(() => IsDocOutlook);
				NotifyOfPropertyChange(() => IsDocxOutlook);
				NotifyOfPropertyChange(() => IsXlsOutlook);
				NotifyOfPropertyChange(() => IsXlsxOutlook);
				NotifyOfPropertyChange(() => IsPdfOutlook);
				NotifyOfPropertyChange(() => IsPptOutlook);
				NotifyOfPropertyChange(() => IsJpgOutlook);
				NotifyOfPropertyChange(() => IsJpegOutlook);
				NotifyOfPropertyChange(() => IsTifOutlook);
				NotifyOfPropertyChange(() => IsTiffOutlook);
				NotifyOfPropertyChange(() => IsBmpOutlook);
				NotifyOfPropertyChange(() => IsGifOutlook);
			}
		}

		/// <summary>
		/// Adds or removes one extension in the comma-separated list, matching exactly and
		/// case-sensitively with no trimming, so " doc" does not count as doc. Example: "doc,pdf"
		/// with jpg checked becomes "doc,pdf,jpg", and unchecking doc then gives "pdf,jpg". Adding
		/// to an empty string gives just "jpg". A removal rejoins without empty entries, so
		/// ",doc,,pdf" minus doc becomes "pdf".
		/// </summary>
		private void UpdateExcludedExtensions(bool isChecked, string extension)
		{
			var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

			if (isChecked && !items.Contains(extension))
			{
				ExcludedExtensions = string.IsNullOrEmpty(ExcludedExtensions)
					? extension
					: $"{ExcludedExtensions},{extension}";
			}

			if (!isChecked && items.Contains(extension))
			{
				items.Remove(extension);
				ExcludedExtensions = string.Join(",", items);
			}
		}

		/// <summary>
		/// The checked state is derived from ExcludedExtensions on each read; no separate field
		/// holds it.
		/// </summary>
		private bool _isDocOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("doc");
			}
		}

		public bool IsDocOutlook
		{
			get => _isDocOutlook;
			set
			{
				UpdateExcludedExtensions(value, "doc");
				// The ExcludedExtensions setter already notifies this property when the string
				// changes; this call also fires when the string does not change.
				NotifyOfPropertyChange(() => IsDocOutlook);
			}
		}

		private bool _isDocxOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("docx");
			}
		}

		public bool IsDocxOutlook
		{
			get => _isDocxOutlook;
			set
			{
				UpdateExcludedExtensions(value, "docx");
				NotifyOfPropertyChange(() => IsDocxOutlook);
			}
		}

		private bool _isXlsOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("xls");
			}
		}

		public bool IsXlsOutlook
		{
			get => _isXlsOutlook;
			set
			{
				UpdateExcludedExtensions(value, "xls");
				NotifyOfPropertyChange(() => IsXlsOutlook);
			}
		}

		private bool _isXlsxOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("xlsx");
			}
		}

		public bool IsXlsxOutlook
		{
			get => _isXlsxOutlook;
			set
			{
				UpdateExcludedExtensions(value, "xlsx");
				NotifyOfPropertyChange(() => IsXlsxOutlook);
			}
		}

		private bool _isPdfOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("pdf");
			}
		}

		public bool IsPdfOutlook
		{
			get => _isPdfOutlook;
			set
			{
				UpdateExcludedExtensions(value, "pdf");
				NotifyOfPropertyChange(() => IsPdfOutlook);
			}
		}

		private bool _isPptOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("ppt");
			}
		}

		public bool IsPptOutlook
		{
			get => _isPptOutlook;
			set
			{
				UpdateExcludedExtensions(value, "ppt");
				NotifyOfPropertyChange(() => IsPptOutlook);
			}
		}

		private bool _isJpgOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("jpg");
			}
		}

		public bool IsJpgOutlook
		{
			get => _isJpgOutlook;
			set
			{
				UpdateExcludedExtensions(value, "jpg");
				NotifyOfPropertyChange(() => IsJpgOutlook);
			}
		}

		private bool _isJpegOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("jpeg");
			}
		}

		public bool IsJpegOutlook
		{
			get => _isJpegOutlook;
			set
			{
				UpdateExcludedExtensions(value, "jpeg");
				NotifyOfPropertyChange(() => IsJpegOutlook);
			}
		}

		private bool _isTifOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("tif");
			}
		}

		public bool IsTifOutlook
		{
			get => _isTifOutlook;
			set
			{
				UpdateExcludedExtensions(value, "tif");
				NotifyOfPropertyChange(() => IsTifOutlook);
			}
		}

		private bool _isTiffOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("tiff");
			}
		}

		public bool IsTiffOutlook
		{
			get => _isTiffOutlook;
			set
			{
				UpdateExcludedExtensions(value, "tiff");
				NotifyOfPropertyChange(() => IsTiffOutlook);
			}
		}

		private bool _isBmpOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("bmp");
			}
		}

		public bool IsBmpOutlook
		{
			get => _isBmpOutlook;
			set
			{
				UpdateExcludedExtensions(value, "bmp");
				NotifyOfPropertyChange(() => IsBmpOutlook);
			}
		}

		private bool _isGifOutlook
		{
			get
			{
				var items = ExcludedExtensions.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

				return items.Contains("gif");
			}
		}

		public bool IsGifOutlook
		{
			get => _isGifOutlook;
			set
			{
				UpdateExcludedExtensions(value, "gif");
				NotifyOfPropertyChange(() => IsGifOutlook);
			}
		}

		public string ExcludedFiles
		{
			get => _excludedFiles;
			set
			{
				// Unlike ExcludedExtensions, a null value is stored as it is.
				if (_excludedFiles == value)
					return;

				_excludedFiles = value;

				NotifyOfPropertyChange(() => ExcludedFiles);
			}
		}

		/// <summary>
		/// Caption properties return localized text on each read and raise no change notification.
		/// </summary>
		public string ExcludedExtensionsCaption => Localization.Resources.Options.Input.ExcludedExtensionsTooltip;

		public string ExcludedFilesCaption => Localization.Resources.Options.Input.ExcludedFilesTooltip;

		public string AutoSelectTwainSource => Localization.Resources.Options.Input.AutoSelectTwainSourceCaption;

		public string EnabledCaption => Localization.Resources.Common.Enabled;

		public string SuppressDriverUiCaption => Localization.Resources.Options.Input.SuppressDriverUiCaption;

		/// <summary>
		/// Reading this runs CanLoadProfiles and so publishes the source event. With no selected
		/// source it shows the single scan-profile text.
		/// </summary>
		public string DefaultOrScanProfilesCaption =>
			!CanLoadProfiles()
				? Localization.Resources.MainWindow.ScanProfile
				: Localization.Resources.Options.Input.ScanProfilesCaption;

		public string UseDeviceCapabilitiesCaption =>
			Localization.Resources.Options.Input.UseDeviceCapabilitiesCaption;

		public string ScanSourceCaption => Localization.Resources.Options.Input.SourceCaption;
		public string ScanResolutionCaption => Localization.Resources.Options.Input.ResolutionCaption;
		public string ScanColorsCaption => Localization.Resources.Options.Input.ColorsCaption;
		public string ScanPictureTypeCaption => Localization.Resources.Options.Input.TypeCaption;
		public string ScanOrientationCaption => Localization.Resources.Options.Input.OrientationCaption;
		public string ScanSidesCaption => Localization.Resources.Options.Input.SidesCaption;
		public string ScanSizeCaption => Localization.Resources.Options.Input.SizeCaption;
		public string SourceCaption => Localization.Resources.Options.Input.SourceCaption;


		public string DeviceCapabilitiesCaption => Localization.Resources.Options.Input.DeviceCapabilitiesCaption;

		public string ReloadTwainSourcesCaption => Localization.Resources.Options.Input.ReloadTwainSourcesCaption;

		public string ADFCaption => Localization.Resources.Options.Input.ADFCaption;

		public string GlassCaption => Localization.Resources.Options.Input.GlassCaption;

		public string HotFoldersHeader => Localization.Resources.Options.Input.HotFoldersHeader;

		public string TwainSourcesHeader => Localization.Resources.Options.Input.TwainSourcesHeader;

		public string OutlookPluginHeader => Localization.Resources.Options.Input.OutlookPluginHeader;

		public string AutoLoadFolderCaption => Localization.Resources.Options.Input.AutoLoadFolderCaption;

		public string CreateCaption => Localization.Resources.Options.Input.CreateCaption;

		/// <summary>The folder that loads on its own; the page never deletes it.</summary>
		private static string AutoLoadFolder => Properties.Resources.AutoLoadFolder;
	}
}
