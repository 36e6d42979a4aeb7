/*
 * Backs the profiles and language settings page. Initialise copies each stored profile into an
 * editable QualetoProfile list. The create and delete commands change only that list, and Save
 * rebuilds the stored list from it before saving and persisting the settings. Creating goes
 * through an input prompt whose callback checks the entered name, so nothing is added until the
 * prompt returns text. The language picker shows the texts of a code-to-text map, and choosing one
 * writes the matching code to AppLang.Culture at once, apart from Save.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Ui.Common.Command;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels
{
	public class SettingsProfilesViewModel : SettingsViewModelBase, IProfilesSettingsScreen
	{
		private readonly ICommand _createProfileCommand;
		private readonly ICommand _deleteProfileCommand;

		private readonly IProfilesSettings _profilesSettings;
		private readonly IPersistence<IProfilesSettings> _profilesSettingsPersistence;

		private IObservableCollection<QualetoProfile> _qualetoProfiles;
		private string _newProfileName;
		private QualetoProfile _selectedProfile;
		private string _compositionDefaultFolder;
		private string _selectedLanguage;
		private BindableCollection<string> _languages;
		/// <summary>
		/// Maps culture codes to their display texts; both constructors build the same map, and
		/// Languages and the SelectedLanguage lookup both walk it in insertion order.
		/// </summary>
		private readonly Dictionary<string, string> _languageMap;

		/// <summary>Used for design time data.</summary>
		public SettingsProfilesViewModel()
		{
			// Only the map is built here; settings, persistence and commands stay null, and
			// Languages stays null with no language selected.
			_languageMap = new Dictionary<string, string>
			{
				{"en", AppLang.profile_settings_LanguageEnglish},
				{"fr", AppLang.profile_settings_LanguageFrench},
				{"th", AppLang.profile_settings_LanguageThai},
				{"id", AppLang.profile_settings_LanguageIndonesian},
				{"it", AppLang.profile_settings_LanguageItalian},
				{"de", AppLang.profile_settings_LanguageGerman},
				{"vi", AppLang.profile_settings_LanguageVietnamese},
				{"ja", AppLang.profile_settings_LanguageJapanese},
				{"km", AppLang.profile_settings_LanguageCambodian},
				{"pt-pt", AppLang.profile_settings_LanguagePortoguese},
				{"ro-ro", AppLang.profile_settings_LanguageRomanian},
				{"zh-hk", AppLang.profile_settings_LanguageChinese_HK},
				{"zh-cn", AppLang.profile_settings_LanguageChinese_CN},
				{"es-es", AppLang.profile_settings_LanguageSpaniard},
				{"es-ar", AppLang.profile_settings_LanguageSpaniardMex},
				{"ge", AppLang.profile_settings_LanguageGerman},
				{"ti-tn", AppLang.profile_settings_LanguageTili_Tunisia},
			};
		}

		/// <summary>Used for actual runtime.</summary>
		public SettingsProfilesViewModel(IEventAggregator eventAggregator
			, IProfilesSettings profilesSettings
			, IPersistence<IProfilesSettings> profilesSettingsPersistence)
			: base(eventAggregator)
		{
			_languageMap = new Dictionary<string, string>
			{
				{"en", AppLang.profile_settings_LanguageEnglish},
				{"fr", AppLang.profile_settings_LanguageFrench},
				{"th", AppLang.profile_settings_LanguageThai},
				{"id", AppLang.profile_settings_LanguageIndonesian},
				{"it", AppLang.profile_settings_LanguageItalian},
				{"de", AppLang.profile_settings_LanguageGerman},
				{"vi", AppLang.profile_settings_LanguageVietnamese},
				{"ja", AppLang.profile_settings_LanguageJapanese},
				{"km", AppLang.profile_settings_LanguageCambodian},
				{"pt-pt", AppLang.profile_settings_LanguagePortoguese},
				{"ro-ro", AppLang.profile_settings_LanguageRomanian},
				{"zh-hk", AppLang.profile_settings_LanguageChinese_HK},
				{"zh-cn", AppLang.profile_settings_LanguageChinese_CN},
				{"es-es", AppLang.profile_settings_LanguageSpaniard},
				{"es-ar", AppLang.profile_settings_LanguageSpaniardMex},
				{"ge", AppLang.profile_settings_LanguageGerman},
				{"ti-tn", AppLang.profile_settings_LanguageTili_Tunisia},
			};

			_profilesSettings = profilesSettings;
			_profilesSettingsPersistence = profilesSettingsPersistence;

			_createProfileCommand = new ActionCommand(CreateProfile);
			_deleteProfileCommand = new ActionCommand(DeleteProfile);

			// LoadLanguages runs first so the bound list already holds the text the selection
			// points at; setting the selection also writes AppLang.Culture back, so a startup
			// culture missing from the map becomes "en".
			LoadLanguages();
			SetSelectedLanguage();
		}

		public ICommand CreateProfileCommand
		{
			get { return _createProfileCommand; }
		}

		public ICommand DeleteProfileCommand
		{
			get { return _deleteProfileCommand; }
		}

		private void CreateProfile(object o)
		{
			ShowCreatePrompt();
		}

		private void ShowCreatePrompt()
		{
			// The prompt opens with an empty text; CreateNewProfile receives what the user
			// entered.
			SafeExecuter.ShowInputPrompt(CreateCaption, CreateLabel, string.Empty, CreateNewProfile, View, SharedLocalization.Ok, SharedLocalization.Cancel);
		}

		/// <summary>
		/// Checks run in order: a null or empty name shows a message and adds nothing; a name
		/// already in the list (exact, case-sensitive match) shows another message; otherwise a
		/// profile is added whose audio/video folder is the name itself. Example: entering "Night"
		/// when only "Default" exists adds Night with AudioVideoFolder "Night".
		/// </summary>
		private void CreateNewProfile(string result)
		{
			NewProfileName = result;

			// The list can still be null if the command fires before Initialise has run.
			if (QualetoProfiles == null)
				QualetoProfiles = new BindableCollection<QualetoProfile>();

			if (string.IsNullOrEmpty(NewProfileName))
			{
				SafeExecuter.ShowMessageBox(CreateCaption, ProfileNameMustBeSpecified, null, null);
				return;
			}

			if (QualetoProfiles.FirstOrDefault(x => x.ProfileName == NewProfileName) == null)
			{
				QualetoProfiles.Add(new QualetoProfile { ProfileName = NewProfileName, AudioVideoFolder = NewProfileName, LayoutFileName = CreateLayoutFileName(NewProfileName) });
				// The name is cleared only after a profile is added, so a rejected duplicate stays
				// in NewProfileName.
				NewProfileName = string.Empty;
			}
			else
				SafeExecuter.ShowMessageBox(CreateCaption, ProfileAlreadyExists, null, null);
		}

		/// <summary>
		/// Builds the layout path by combining ClientInformation.AppDataPath with the name plus the
		/// layouts extension; an empty name yields an empty string. The CommonPathComapare calls
		/// don't change the returned path, which is the same whichever branch runs.
		/// </summary>
		private string CreateLayoutFileName(string profileName)
		{
			if (!string.IsNullOrEmpty(profileName))
			{
				var fileName = System.IO.Path.Combine(ClientInformation.AppDataPath, string.Concat(NewProfileName, AppConstants.LayoutsExtension));

				if (System.IO.File.Exists(ClientInformation.MyDocPath))
				{
					ClientInformation.CommonPathComapare(ClientInformation.MyDocPath, fileName, true);
				}
				else
				{
					ClientInformation.CommonPathComapare(ClientInformation.LocalAppDataPath, fileName, true);
				}


				return fileName;
			}

			return string.Empty;
		}

		/// <summary>
		/// Does nothing without a selection and never removes the profile named
		/// AppConstants.DefaultProfileName. The layout file is deleted from disk at once, while the
		/// stored settings drop the profile only when Save rebuilds them.
		/// </summary>
		private void DeleteProfile(object o)
		{
			if (SelectedProfile == null)
				return;

			if (SelectedProfile.ProfileName == AppConstants.DefaultProfileName)
				return;

			if (System.IO.File.Exists(SelectedProfile.LayoutFileName))
				System.IO.File.Delete(SelectedProfile.LayoutFileName);

			QualetoProfiles.Remove(SelectedProfile);
		}

		#region Overrides of SettingsViewModelBase

		protected override byte[] GetSettingsHash()
		{
			return new byte[0];
		}

		public IObservableCollection<QualetoProfile> QualetoProfiles
		{
			get { return _qualetoProfiles; }
			set
			{
				_qualetoProfiles = value;
				NotifyOfPropertyChange(() => QualetoProfiles);
			}
		}

		public string NewProfileName
		{
			get { return _newProfileName; }
			set
			{
				_newProfileName = value;
				NotifyOfPropertyChange(() => NewProfileName);
			}
		}

		public QualetoProfile SelectedProfile
		{
			get { return _selectedProfile; }
			set
			{
				_selectedProfile = value;
				NotifyOfPropertyChange(() => SelectedProfile);
			}
		}

		#endregion

		protected override void Save()
		{
			if (_profilesSettings.QualetoProfiles == null)
				_profilesSettings.QualetoProfiles = new ObservableCollection<QualetoProfileBase>();

			// The stored list is rebuilt, so profiles removed on screen disappear from the
			// settings; a profile kept keeps the members this page does not show (image quality,
			// file format...). Note the field name changes: WhenLoadLayout and WhenSaveLayout
			// map to LoadLayout and SaveLayoutOnExit.
			var storedProfiles = _profilesSettings.QualetoProfiles.ToList();
			// Clear runs after the ToList snapshot above, so the lookup below still finds the old
			// stored entries.
			_profilesSettings.QualetoProfiles.Clear();
			// ReSharper disable once InconsistentlySynchronizedField
			foreach (var qualetoProfile in QualetoProfiles)
			{
				// A profile that exists only on screen starts from a fresh QualetoProfileBase;
				// matching is by exact ProfileName.
				var profileBase = storedProfiles.FirstOrDefault(p => p.ProfileName == qualetoProfile.ProfileName) ?? new QualetoProfileBase();
				profileBase.ProfileName = qualetoProfile.ProfileName;
				profileBase.LayoutFileName = qualetoProfile.LayoutFileName;
				profileBase.LoadLayout = qualetoProfile.WhenLoadLayout;
				profileBase.SaveLayoutOnExit = qualetoProfile.WhenSaveLayout;
				profileBase.AudioVideoFolder = qualetoProfile.AudioVideoFolder;
				profileBase.AudioVideoIndexes = qualetoProfile.AudioVideoIndexes;
				_profilesSettings.QualetoProfiles.Add(profileBase);
			}

			_profilesSettings.Save();
			_profilesSettingsPersistence.Persist(_profilesSettings);
		}

		/// <summary>
		/// Appends to the bound list, mapping LoadLayout back to WhenLoadLayout and
		/// SaveLayoutOnExit back to WhenSaveLayout; with no settings object (design-time
		/// constructor) the list stays empty.
		/// </summary>
		protected override void Initialise()
		{
			if (QualetoProfiles == null)
				QualetoProfiles = new BindableCollection<QualetoProfile>();

			if (_profilesSettings?.QualetoProfiles == null)
				return;

			// ReSharper disable once InconsistentlySynchronizedField
			foreach (var profile in _profilesSettings.QualetoProfiles)
			{
				QualetoProfiles.Add(new QualetoProfile
				{
					ProfileName = profile.ProfileName,
					LayoutFileName = profile.LayoutFileName,
					WhenLoadLayout = profile.LoadLayout,
					WhenSaveLayout = profile.SaveLayoutOnExit,
					AudioVideoFolder = profile.AudioVideoFolder,
					AudioVideoIndexes = profile.AudioVideoIndexes
				});
			}
		}

		public string CompositionDefaultFolder
		{
			get { return _compositionDefaultFolder; }
			set
			{
				_compositionDefaultFolder = value;
				NotifyOfPropertyChange(() => CompositionDefaultFolder);
			}
		}

		/// <summary>
		/// Scans the map in insertion order for a key exactly equal to AppLang.Culture, so "EN" or
		/// "en-US" don't match, and falls back to the English text. Example: culture "zh-cn"
		/// selects the Chinese (CN) text.
		/// </summary>
		private void SetSelectedLanguage()
		{
			var startupLanguage = AppLang.Culture;

			foreach (var language in _languageMap)
			{
				if (language.Key == startupLanguage)
				{
					SelectedLanguage = language.Value;
					return;
				}
			}

			SelectedLanguage = AppLang.profile_settings_LanguageEnglish;
		}

		public string SelectedLanguage
		{
			get { return _selectedLanguage; }
			set
			{
				// Only a changed, non-null value sets the culture and notifies; storing the same
				// text or null does nothing more.
				var shouldUpdate = _selectedLanguage != value;
				_selectedLanguage = value;

				if (_selectedLanguage != null && shouldUpdate)
				{
					// The first entry whose text matches wins, so the German text yields "de"
					// rather than "ge"; a text missing from the map makes First throw.
					AppLang.Culture = _languageMap.First(x => x.Value == _selectedLanguage).Key;
					NotifyOfPropertyChange(() => SelectedLanguage);
				}
			}
		}

		/// <summary>
		/// Replaces the whole collection, then adds the map's texts in insertion order, so German
		/// appears under both of its codes.
		/// </summary>
		private void LoadLanguages()
		{
			Languages = new BindableCollection<string>();

			foreach (var language in _languageMap)
			{
				Languages.Add(language.Value);
			}
		}

		public BindableCollection<string> Languages
		{
			get { return _languages; }
			set
			{
				_languages = value;
				NotifyOfPropertyChange(() => Languages);
			}
		}

		/// <summary>
		/// These captions read AppLang on every get, so they follow the current culture, but they
		/// raise no change notification of their own.
		/// </summary>
		public string CreateCaption
		{ get { return AppLang.profile_settings_CreateProfileTitle; } }

		public string Language
		{ get { return AppLang.profile_settings_Language; } }

		public string ChangeLanguage
		{ get { return AppLang.profile_settings_ChangeLanguage; } }

		public string CreateLabel
		{ get { return AppLang.profile_settings_CreateLabel; } }

		public string ProfileNameMustBeSpecified
		{ get { return AppLang.profile_settings_ProfileNameMustBeSpecified; } }

		public string ProfileAlreadyExists
		{ get { return AppLang.profile_settings_ProfileAlreadyExists; } }
	}
}
