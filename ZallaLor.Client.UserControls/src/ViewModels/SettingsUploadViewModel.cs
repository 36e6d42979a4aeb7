using Caliburn.Micro;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// The 'Upload' settings view model.
    /// </summary>
    public class SettingsUploadViewModel : SettingsViewModelBase, UserControls.Interfaces.IUploadSettingsScreen
    {
        #region Fields

        private readonly ICapturePackSettings _capturePackSettings;
        private readonly IPersistence<ICapturePackSettings> _capturePackSettingsPersistence;
        private bool _automaticallySelectLastTemplate;
        private bool _automaticallyDeleteUploadedDocuments;
        private bool _hideUploadScreen;
        private CompositionUpload _compositionUpload;
        private SaveFormat _saveFormat;
        private bool _saveComposition;
        private bool _alwaysAsk;
        private bool _dontSaveComposition;
        private bool _saveAsPdf;
        private bool _saveAsTiff;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor called by WPF designer.
        /// </summary>
        public SettingsUploadViewModel()
        {
        }

        /// <summary>
        /// The constructor that initializes the DataModel with a specific IEventAggregator, ICapturePackSettings and 
        /// IPersistence<ICapturePackSettings>.
        /// </summary>
        /// <param name="eventAggregator">The IEventAggregator reference</param>
        /// <param name="serverSettings">ZallaLor Settings which contains all settings</param>
        /// <param name="capturePackSettingsPersistence">The ZallaLor Settings persistence</param>
        public SettingsUploadViewModel(IEventAggregator eventAggregator, ICapturePackSettings serverSettings, IPersistence<ICapturePackSettings> capturePackSettingsPersistence) : base(eventAggregator)
        {
            _capturePackSettings = serverSettings ?? throw new System.ArgumentNullException(nameof(serverSettings));
            _capturePackSettingsPersistence = capturePackSettingsPersistence;
        }

        #endregion Constructors

        protected override byte[] GetSettingsHash()
        {
            // One byte per setting; the booleans become 0 or 1 and the two enums are cast to a
            // byte, so enum values must stay within 0 to 255 to hash distinctly.
            var bytes = new byte[5];
            bytes[0] = (byte)(AutomaticallySelectLastTemplate ? 1 : 0);
            bytes[1] = (byte)(AutomaticallyDeleteUploadedDocuments ? 1 : 0);
            bytes[2] = (byte)(HideUploadScreen ? 1 : 0);
            bytes[3] = (byte)CompositionUpload;
            // The six radio-button flags are left out because CompositionUpload and SaveFormat
            // already cover them.
            bytes[4] = (byte)SaveFormat;

            // This hash is compared with the one taken after loading or saving to decide whether
            // the title shows unsaved changes.
            return Md5.ComputeHash(bytes);
        }

        protected override void Save()
        {
            // Any new setting must be added here, in Initialise and in GetSettingsHash, or it will
            // not be saved, loaded or flagged as changed.
            _capturePackSettings.AutoSelectedLastTemplate = AutomaticallySelectLastTemplate;
            _capturePackSettings.AutoDeleteUploadedDocuments = AutomaticallyDeleteUploadedDocuments;
            _capturePackSettings.HideUploadScreen = HideUploadScreen;
            _capturePackSettings.CompositionUploadSettingValue = CompositionUpload;
            _capturePackSettings.SaveFormatSettingValue = SaveFormat;

            _capturePackSettings.Save();
            // Persistence is optional, so without it the settings object only saves itself.
            _capturePackSettingsPersistence?.Persist(_capturePackSettings);
        }

        protected override void Initialise()
        {
            AutomaticallySelectLastTemplate = _capturePackSettings.AutoSelectedLastTemplate;
            AutomaticallyDeleteUploadedDocuments = _capturePackSettings.AutoDeleteUploadedDocuments;
            HideUploadScreen = _capturePackSettings.HideUploadScreen;
            CompositionUpload = _capturePackSettings.CompositionUploadSettingValue;
            SaveFormat = _capturePackSettings.SaveFormatSettingValue;
        }
        #region Properties

        /// <summary>
        /// Gets or sets a boolean that indicates if the last selected template on the 
        /// scanner should be used or not.
        /// </summary>
        public bool AutomaticallySelectLastTemplate
        {
            get => _automaticallySelectLastTemplate;
            set
            {
                if (_automaticallySelectLastTemplate == value)
                    return;

                _automaticallySelectLastTemplate = value;
                NotifyOfPropertyChange(() => AutomaticallySelectLastTemplate);
                UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if uploaded documents should be 
        /// automatically deleted or not.
        /// </summary>
        public bool AutomaticallyDeleteUploadedDocuments
        {
            get => _automaticallyDeleteUploadedDocuments;
            set
            {
                if (_automaticallyDeleteUploadedDocuments == value)
                    return;

                _automaticallyDeleteUploadedDocuments = value;
                NotifyOfPropertyChange(() => AutomaticallyDeleteUploadedDocuments);
                UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if the upload screen should be
        /// shown or not.
        /// </summary>
        public bool HideUploadScreen
        {
            get => _hideUploadScreen;
            set
            {
                if (_hideUploadScreen == value)
                    return;

                _hideUploadScreen = value;
                NotifyOfPropertyChange(() => HideUploadScreen);
                UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets the behaviour that defines how to upload a composed document.
        /// </summary>
        public CompositionUpload CompositionUpload
        {
            get => _compositionUpload;
            set
            {
                // The field is assigned before the flags are updated; when a flag setter sets this
                // property again, the value is already current and the flags match, so the
                // recursion ends.
                _compositionUpload = value;
                // Every value other than SaveComposition and DontSaveComposition is shown as
                // AlwaysAsk.
                switch (_compositionUpload)
                {
                    case CompositionUpload.Save:
                        // The selected flag is set before the others are cleared, so the three
                        // radio flags are never all false in between.
                        SaveComposition = true;
                        DontSaveComposition = false;
                        AlwaysAsk = false;
                        break;
                    case CompositionUpload.DontSave:
                        DontSaveComposition = true;
                        SaveComposition = false;
                        AlwaysAsk = false;
                        break;
                    default:
                        AlwaysAsk = true;
                        DontSaveComposition = false;
                        SaveComposition = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the format to save a composed document.
        /// </summary>
        public SaveFormat SaveFormat
        {
            get => _saveFormat;
            set
            {
                _saveFormat = value;
                // Every format other than Pdf is shown as Tiff.
                if (_saveFormat == SaveFormat.Pdf)
                {
                    SaveAsPdf = true;
                    SaveAsTiff = false;
                }
                else
                {
                    SaveAsTiff = true;
                    SaveAsPdf = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if composed documents should be saved 
        /// in the archive.
        /// </summary>
        public bool SaveComposition
        {
            get => _saveComposition;
            set
            {
                if (_saveComposition == value)
                    return;

                // Clearing a flag does not change CompositionUpload; only the flag that becomes
                // true picks the mode, as radio buttons do.
                _saveComposition = value;

                // Setting this back into CompositionUpload clears the other two flags in turn.
                if (_saveComposition)
                {
                    CompositionUpload = CompositionUpload.Save;
                }

                NotifyOfPropertyChange(() => SaveComposition);
                UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if the user should always be asked
        /// what to do with a composed document.
        /// </summary>
        public bool AlwaysAsk
        {
            get => _alwaysAsk;
            set
            {
                if (_alwaysAsk == value)
                    return;

                _alwaysAsk = value;

                // Only a true value changes the mode; the option being cleared is left to the flag
                // that becomes true.
                if (_alwaysAsk)
                {
                    CompositionUpload = CompositionUpload.AlwaysAsk;
                }

                NotifyOfPropertyChange(() => AlwaysAsk);
                UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if composed documents should not be saved 
        /// in the archive.
        /// </summary>
        public bool DontSaveComposition
        {
            get => _dontSaveComposition;
            set
            {
                if (_dontSaveComposition == value)
                    return;

                _dontSaveComposition = value;

                // Only a true value changes the mode; the setter only clears the other flags.
                if (_dontSaveComposition)
                {
                    CompositionUpload = CompositionUpload.DontSave;
                }

                NotifyOfPropertyChange(() => DontSaveComposition);
                UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if composed documents should be saved in Pdf format.
        /// </summary>
        public bool SaveAsPdf
        {
            get => _saveAsPdf;
            set
            {
                if (_saveAsPdf == value)
                    return;

                _saveAsPdf = value;

                // Only a true value selects a format; SaveFormat then clears SaveAsTiff.
                if (_saveAsPdf)
                {
                    SaveFormat = SaveFormat.Pdf;
                }

                NotifyOfPropertyChange(() => SaveAsPdf);
                UpdateTitle();
            }
        }

        /// <summary>
        /// Gets or sets a boolean that indicates if composed documents should be saved in Tiff format.
        /// </summary>
        public bool SaveAsTiff
        {
            get => _saveAsTiff;
            set
            {
                if (_saveAsTiff == value) return;

                _saveAsTiff = value;
                // Only a true value selects a format; SaveFormat then clears SaveAsPdf.
                if (_saveAsTiff)
                {
                    SaveFormat = SaveFormat.Tiff;
                }

                NotifyOfPropertyChange(() => SaveAsTiff);
                UpdateTitle();
            }
        }

        #endregion Properties
        #region Bindings

        #region Upload
        public string AutoSelectLastTemplateCaption => Resources.AutoSelectLastTemplateCaption;
        public string AutoDeleteUploadedDocumentsCaption => Resources.AutoDeleteUploadedDocumentsCaption;
        public string HideUploadScreenCaption => Resources.HideUploadScreenCaption;
        #endregion

        #region Save composition
        public string ComposedDocumentsCaption => Resources.ComposedDocumentsCaption;

        #region Location
        public string SaveCompositionCaption => Resources.SaveCompositionCaption;
        public string DontSaveCaption => Resources.DontSaveCaption;
        public string AlwaysAsks => Resources.AlwaysAsks;
        #endregion

        #region File Type
        public string SavePdfCaption => Resources.SavePdfCaption;
        public string SaveTiffCaption => Resources.SaveTiffCaption;
        #endregion

        #endregion
        #endregion
    }
}
