/*
 * Backs a settings screen that edits a list of upload templates and one engine performance level.
 * Initialise copies each stored template from the settings object into a new instance in a
 * bindable collection, and the view edits only these copies. The create and delete commands add to
 * or remove from that collection. Save rebuilds the settings object's list from the collection,
 * writes the settings' XML and then persists them. The performance level is an int kept in step
 * with three bool option properties. Save and the UploadInBackground setter iterate
 * QualetoTemplates, which Initialise creates, so Initialise must run before either of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using ServiceStack;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// Settings screen for upload templates and the engine performance level; edits stay in the
    /// bindable collection until Save copies them into the settings object.
    /// </summary>
    public class SettingsQualetoTemplatesViewModel : SettingsViewModelBase, IQualetoTemplatesSettingsScreen
    {
        /// <summary>
        /// Both commands are created in the parameterised constructor only; the parameterless
        /// constructor leaves them null.
        /// </summary>
        private readonly ICommand _createTemplateCommand;
        private readonly ICommand _deleteTemplateCommand;
        /// <summary>
        /// The same settings instance is read by Initialise and written by Save. Save uses it
        /// without a null check.
        /// </summary>
        private readonly IQualetoTemplatesSettings _qualetoTemplatesSettings;
        /// <summary>
        /// May be null; Save calls it through a null-conditional.
        /// </summary>
        private readonly IPersistence<IQualetoTemplatesSettings> _qualetoTemplatesSettingsPersistence;
        /// <summary>
        /// Holds working copies, not the settings' own template objects; they reach the settings
        /// only when Save runs.
        /// </summary>
        private IObservableCollection<QualetoTemplateBase> _qualetoTemplates;
        private string _newTemplateName;
        private QualetoTemplateBase _selectedTemplate;
        private bool _uploadInBackground;
        /// <summary>
        /// These three flags mirror _braravikEnginePerformance, which is the value Save stores; the
        /// int setter below keeps exactly one flag true.
        /// </summary>
        private bool _braravikLowPerformance;
        private bool _braravikMediumPerformance;
        private bool _braravikHighPerformance;
        private int _braravikEnginePerformance;

        public ICommand CreateTemplateCommand { get { return _createTemplateCommand; } }
        public ICommand DeleteTemplateCommand { get { return _deleteTemplateCommand; } }

        /// <summary>
        /// Leaves the settings, persistence and commands unset. With no settings, Initialise
        /// returns after creating an empty list, but Save needs the other constructor.
        /// </summary>
        public SettingsQualetoTemplatesViewModel() { }
        /// <summary>
        /// Returns a new brush built from QualetoTheme.GetColor on every read.
        /// </summary>
        public static SolidColorBrush ThemeColor { get { return new SolidColorBrush(QualetoTheme.GetColor()); } }

        /// <summary>
        /// Stores dependencies and builds the commands only; no templates are loaded until
        /// Initialise runs.
        /// </summary>
        public SettingsQualetoTemplatesViewModel(IEventAggregator eventAggregator, IQualetoTemplatesSettings qualetoTemplatesSettings, IPersistence<IQualetoTemplatesSettings> qualetoTemplatesSettingsPersistence)
            : base(eventAggregator)
        {
            _qualetoTemplatesSettings = qualetoTemplatesSettings;
            _qualetoTemplatesSettingsPersistence = qualetoTemplatesSettingsPersistence;
            // RelayCommand passes the command parameter through, but both handlers ignore it.
            _createTemplateCommand = new RelayCommand(CreateTemplate);
            _deleteTemplateCommand = new RelayCommand(DeleteTemplate);
        }

        public IObservableCollection<QualetoTemplateBase> QualetoTemplates
        {
            get { return _qualetoTemplates; }
            // The setter is private, and replacing the list raises a change so bindings switch to
            // the new collection.
            private set
            {
                _qualetoTemplates = value;
                NotifyOfPropertyChange(() => QualetoTemplates);
            }
        }

        /// <summary>
        /// The command parameter is unused; the work happens in the prompt's callback.
        /// </summary>
        private void CreateTemplate(object o)
        {
            ShowCreatePrompt();
        }

        private void ShowCreatePrompt()
        {
            // Opens with empty input text. CreateNewTemplate runs as the callback with whatever
            // text is entered.
            SafeExecuter.ShowInputPrompt(SharedLocalization.CreateTemplate, SharedLocalization.TemplateName, string.Empty, CreateNewTemplate, View, SharedLocalization.Ok, SharedLocalization.Cancel);
        }

        /// <summary>
        /// Callback for the name prompt; the entered name becomes both Id and Name, so Ids are
        /// unique only through the duplicate check below.
        /// </summary>
        private void CreateNewTemplate(string result)
        {
            // The value is cleared only after a successful add, so a rejected duplicate name stays
            // in this property.
            NewTemplateName = result;

            // The collection may still be null if this runs before Initialise.
            if (QualetoTemplates == null)
            {
                QualetoTemplates = new BindableCollection<QualetoTemplateBase>();
            }

            // Only null or empty is rejected; a name of spaces, such as "  ", passes and is added
            // as a template.
            if (string.IsNullOrEmpty(NewTemplateName))
            {
                SafeExecuter.ShowMessageBox(DisplayName, SharedLocalization.QualetoTemplateCreate_TemplateNameEmpty_Instructive, null, null);
                return;
            }

            // Duplicates are matched by Id with case-sensitive comparison, so "A" and "a" are
            // treated as different templates.
            if (QualetoTemplates.FirstOrDefault(x => x.TemplateName == NewTemplateName) == null)
            {
                // Reached only when no template has exactly this TemplateName; == is an ordinal
                // comparison.
                var templates = QualetoTemplates;
                // Only the fields set below are given; unlike loaded templates, a new one does not
                // pass through TwainHelpers.ApplyDefaults.
                var templateToAdd = new QualetoTemplateBase();
                templateToAdd.TemplateDisplayName = NewTemplateName;
                templateToAdd.TemplateName = NewTemplateName;
                // A new template both converts everything to PDF and saves in the Pdf format.
                templateToAdd.ConvertAllToPdf = true;
                templateToAdd.OutputSaveFormat = SaveFormat.Pdf;
                // The upload composition of a new template follows the screen's background-upload
                // switch at the moment of creation.
                templateToAdd.CompositionUpload = UploadInBackground ? CompositionUpload.xImageByXImage : CompositionUpload.xBatchByxBatch;
                // The mask starts as the localized placeholder text, the same value Save and
                // Initialise use for an empty mask.
                templateToAdd.OutputMask = SharedLocalization.SpecifyOutputMask;
                templateToAdd.AppendPageNumberWithPrefix = TwainHelpers.AppendPageNumberWithPrefixDefault;
                templateToAdd.FileExistsAction = FileExistsAction.SaveWithIndex;
                // The template is added to the on-screen list only; it reaches the settings at the
                // next Save.
                templates.Add(templateToAdd);
                NewTemplateName = string.Empty;
            }
            else
            {
                // On a duplicate the list is left unchanged and only the message is shown.
                SafeExecuter.ShowMessageBox(DisplayName, SharedLocalization.QualetoTemplateCreate_TemplateExists, null, SharedLocalization.Ok);
            }
        }

        /// <summary>
        /// Acts on SelectedTemplate; the command parameter is ignored.
        /// </summary>
        private void DeleteTemplate(object o)
        {
            if (SelectedTemplate == null)
            {
                return;
            }

            // The default network destination template can never be deleted from this screen.
            if (SelectedTemplate.TemplateName == QualetoTemplatesSettings.DefaultTemplateName)
            {
                return;
            }

            // The template is removed from the on-screen list only. Because Save clears and
            // rebuilds the stored list, it also drops out of the settings at the next Save.
            // SelectedTemplate is not reset here.
            QualetoTemplates.Remove(SelectedTemplate);
        }

        #region Save

        /// <summary>
        /// Returns an empty array, so every settings screen of this type yields the same hash.
        /// </summary>
        protected override byte[] GetSettingsHash()
        {
            return new byte[] { };
        }

        /// <summary>
        /// Rebuilds the stored list: clearing first means templates removed on screen disappear
        /// from the saved settings; a template kept keeps what the page does not show.
        /// </summary>
        protected override void Save()
        {
            // Guarantees a list that can be cleared and refilled below.
            if (_qualetoTemplatesSettings.QualetoTemplates == null)
            {
                _qualetoTemplatesSettings.QualetoTemplates = new ObservableCollection<QualetoTemplateBase>();
            }

            // The snapshot is taken before Clear, so stored instances can still be looked up by
            // name while the list is rebuilt.
            var storedTemplates = _qualetoTemplatesSettings.QualetoTemplates.ToList();
            // The existing collection instance is emptied and refilled rather than replaced, so
            // any holder of that reference sees the new content.
            _qualetoTemplatesSettings.QualetoTemplates.Clear();

            // Throws if Save runs before Initialise has created QualetoTemplates.
            foreach (var qualetoTemplate in QualetoTemplates)
            {
                // Each entry is built from the stored template with the same exact TemplateName,
                // or from null for a template created on screen. The listed properties are then
                // taken from the working copy. UploadInBackgroundFilePacs and
                // UploadInBackgroundFileLau are not in this list, so their values come from the
                // constructor.
                _qualetoTemplatesSettings.QualetoTemplates.Add(
                    new QualetoTemplateBase(storedTemplates.FirstOrDefault(t => t.TemplateName == qualetoTemplate.TemplateName))
                    {
                        ConvertAllToPdf = qualetoTemplate.ConvertAllToPdf,
                        TemplateName = qualetoTemplate.TemplateName,
                        OutputMask = string.IsNullOrEmpty(qualetoTemplate.OutputMask) ? SharedLocalization.SpecifyOutputMask : qualetoTemplate.OutputMask,
                        TemplateDisplayName = qualetoTemplate.TemplateDisplayName,
                        OutputDirectories = qualetoTemplate.OutputDirectories,
                        QuestSelectedValue = qualetoTemplate.QuestSelectedValue,
                        SavedValue = qualetoTemplate.SavedValue,
                        ValidatedValue = qualetoTemplate.ValidatedValue,
                        FileSystemCredential = qualetoTemplate.FileSystemCredential,
                        OutputSaveFormat = qualetoTemplate.OutputSaveFormat,
                        OutputPdfAConformanceLevel = qualetoTemplate.OutputPdfAConformanceLevel,
                        FileExistsAction = qualetoTemplate.FileExistsAction,
                        CompositionUpload = qualetoTemplate.CompositionUpload,
                        IsAuthenticationEnabled = qualetoTemplate.IsAuthenticationEnabled,
                        FileSystemDefaultFolder = qualetoTemplate.FileSystemDefaultFolder,
                        QualetoUserId = qualetoTemplate.QualetoUserId,
                        QualetoPassword = qualetoTemplate.QualetoPassword,
                        SavePdfInUserInbox = qualetoTemplate.SavePdfInUserInbox,
                        SaveXmlInUserInbox = qualetoTemplate.SaveXmlInUserInbox,
                        FolderBrowserHasChanged = qualetoTemplate.FolderBrowserHasChanged,
                        UploadInBackgroundFileAr = qualetoTemplate.UploadInBackgroundFileAr,

                        UseWorkflowId1 = qualetoTemplate.UseWorkflowId1,
                        UseWorkflowId2 = qualetoTemplate.UseWorkflowId2,
                        UseWorkflowId3 = qualetoTemplate.UseWorkflowId3,
                        UseWorkflowId4 = qualetoTemplate.UseWorkflowId4,
                        UseQuestOnValidatedAndSaved = qualetoTemplate.UseQuestOnValidatedAndSaved,
                        UseQuestOnlyOnSaved = qualetoTemplate.UseQuestOnlyOnSaved,
                        UseQuestOnlyOnFirstScan = qualetoTemplate.UseQuestOnlyOnFirstScan,
                        UseWorkflowIdOnValidatedAndSaved = qualetoTemplate.UseWorkflowIdOnValidatedAndSaved,
                        UseWorkflowIdOnlyOnSaved = qualetoTemplate.UseWorkflowIdOnlyOnSaved,
                        UseWorkflowIdOnlyOnFirstScan = qualetoTemplate.UseWorkflowIdOnlyOnFirstScan,
                        UseLastResponseOnValidatedAndSave = qualetoTemplate.UseLastResponseOnValidatedAndSave,
                        WorkflowId1Name = qualetoTemplate.WorkflowId1Name,
                        WorkflowId2Name = qualetoTemplate.WorkflowId2Name,
                        WorkflowId3Name = qualetoTemplate.WorkflowId3Name,
                        WorkflowId4Name = qualetoTemplate.WorkflowId4Name,
                        WorkflowId1QuestValue = qualetoTemplate.WorkflowId1QuestValue,
                        WorkflowId2QuestValue = qualetoTemplate.WorkflowId2QuestValue,
                        WorkflowId3QuestValue = qualetoTemplate.WorkflowId3QuestValue,
                        WorkflowId4QuestValue = qualetoTemplate.WorkflowId4QuestValue,
                    });
            }

            // The level is stored as the int kept by the radio-button properties.
            _qualetoTemplatesSettings.UploadInBackground = UploadInBackground;
            // The value may be any int the setter accepted, including one outside the three named
            // levels.
            _qualetoTemplatesSettings.BraravikEnginePerformance = BraravikEnginePerformance;

            // The settings' XML is written after all fields are copied so it covers the final values.
            PersistHelper.SaveAboutUserSettings(_qualetoTemplatesSettings);

            // Without a persistence object the settings object is updated in memory only.
            _qualetoTemplatesSettingsPersistence?.Persist(_qualetoTemplatesSettings);
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Always ensures an empty collection, so bindings and Save have a list even when no
        /// settings exist.
        /// </summary>
        protected override void Initialise()
        {
            // An existing collection is kept rather than cleared, so the loop below appends to
            // anything already in it.
            if (QualetoTemplates == null)
            {
                QualetoTemplates = new BindableCollection<QualetoTemplateBase>();
            }

            // With no stored templates, UploadInBackground and the performance level keep their
            // defaults.
            if (_qualetoTemplatesSettings?.QualetoTemplates == null)
            {
                // Returns after the empty list exists, so the screen binds to an empty collection
                // rather than null.
                return;
            }

            // Set before the templates are added, so the setter's loop over QualetoTemplates
            // touches an empty list here.
            UploadInBackground = _qualetoTemplatesSettings.UploadInBackground;
            // The int setter also sets the three option flags, so the radio buttons show the
            // stored level.
            BraravikEnginePerformance = _qualetoTemplatesSettings.BraravikEnginePerformance;

            // Each stored template is copied into a new object, so edits on this screen change the
            // copies and not the stored instances.
            foreach (var qualetoTemplate in _qualetoTemplatesSettings.QualetoTemplates)
            {
                var tempTemplate = new QualetoTemplateBase();
                tempTemplate.ConvertAllToPdf = qualetoTemplate.ConvertAllToPdf;
                tempTemplate.TemplateName = qualetoTemplate.TemplateName;
                tempTemplate.TemplateDisplayName = qualetoTemplate.TemplateDisplayName;
                tempTemplate.OutputDirectories = qualetoTemplate.OutputDirectories;
                // An empty stored mask is shown as the localized placeholder rather than blank.
                tempTemplate.OutputMask = string.IsNullOrEmpty(qualetoTemplate.OutputMask) ? SharedLocalization.SpecifyOutputMask : qualetoTemplate.OutputMask;
                tempTemplate.QuestSelectedValue = qualetoTemplate.QuestSelectedValue;
                tempTemplate.SavedValue = qualetoTemplate.SavedValue;
                tempTemplate.ValidatedValue = qualetoTemplate.ValidatedValue;
                tempTemplate.FileSystemCredential = qualetoTemplate.FileSystemCredential;
                tempTemplate.OutputSaveFormat = qualetoTemplate.OutputSaveFormat;
                tempTemplate.OutputPdfAConformanceLevel = qualetoTemplate.OutputPdfAConformanceLevel;
                tempTemplate.FileExistsAction = qualetoTemplate.FileExistsAction;
                tempTemplate.CompositionUpload = qualetoTemplate.CompositionUpload;
                tempTemplate.IsAuthenticationEnabled = qualetoTemplate.IsAuthenticationEnabled;
                tempTemplate.FileSystemDefaultFolder = qualetoTemplate.FileSystemDefaultFolder;

                // Credentials are copied as stored, with no transformation.
                tempTemplate.QualetoUserId = qualetoTemplate.QualetoUserId;
                tempTemplate.QualetoPassword = qualetoTemplate.QualetoPassword;
                tempTemplate.SavePdfInUserInbox = qualetoTemplate.SavePdfInUserInbox;
                tempTemplate.SaveXmlInUserInbox = qualetoTemplate.SaveXmlInUserInbox;
                tempTemplate.FolderBrowserHasChanged = qualetoTemplate.FolderBrowserHasChanged;
                tempTemplate.UploadInBackgroundFileAr = qualetoTemplate.UploadInBackgroundFileAr;

                tempTemplate.UseWorkflowId1 = qualetoTemplate.UseWorkflowId1;
                tempTemplate.UseWorkflowId2 = qualetoTemplate.UseWorkflowId2;
                tempTemplate.UseWorkflowId3 = qualetoTemplate.UseWorkflowId3;
                tempTemplate.UseWorkflowId4 = qualetoTemplate.UseWorkflowId4;
                tempTemplate.UseQuestOnValidatedAndSaved = qualetoTemplate.UseQuestOnValidatedAndSaved;
                tempTemplate.UseQuestOnlyOnSaved = qualetoTemplate.UseQuestOnlyOnSaved;
                tempTemplate.UseQuestOnlyOnFirstScan = qualetoTemplate.UseQuestOnlyOnFirstScan;
                tempTemplate.UseWorkflowIdOnValidatedAndSaved = qualetoTemplate.UseWorkflowIdOnValidatedAndSaved;
                tempTemplate.UseWorkflowIdOnlyOnSaved = qualetoTemplate.UseWorkflowIdOnlyOnSaved;
                tempTemplate.UseWorkflowIdOnlyOnFirstScan = qualetoTemplate.UseWorkflowIdOnlyOnFirstScan;
                tempTemplate.UseLastResponseOnValidatedAndSave = qualetoTemplate.UseLastResponseOnValidatedAndSave;
                tempTemplate.WorkflowId1Name = qualetoTemplate.WorkflowId1Name;
                tempTemplate.WorkflowId2Name = qualetoTemplate.WorkflowId2Name;
                tempTemplate.WorkflowId3Name = qualetoTemplate.WorkflowId3Name;
                tempTemplate.WorkflowId4Name = qualetoTemplate.WorkflowId4Name;
                tempTemplate.WorkflowId1QuestValue = qualetoTemplate.WorkflowId1QuestValue;
                tempTemplate.WorkflowId2QuestValue = qualetoTemplate.WorkflowId2QuestValue;
                tempTemplate.WorkflowId3QuestValue = qualetoTemplate.WorkflowId3QuestValue;
                tempTemplate.WorkflowId4QuestValue = qualetoTemplate.WorkflowId4QuestValue;

                // Each loaded template takes the screen-wide background flag, overriding any
                // stored per-template value.
                tempTemplate.UploadInBackgroundFilePacs = UploadInBackground;

                // Defaults are applied after copying so they can fill what the stored template
                // left unset.
                TwainHelpers.ApplyDefaults(tempTemplate);

                // Each add raises a collection change for the bound view.
                QualetoTemplates.Add(tempTemplate);
            }
        }

        #endregion

        /// <summary>
        /// Holds the text from the last create prompt; CreateNewTemplate reads it and clears it
        /// after a successful add.
        /// </summary>
        public string NewTemplateName
        {
            get { return _newTemplateName; }
            set
            {
                _newTemplateName = value;
                NotifyOfPropertyChange(() => NewTemplateName);
            }
        }

        /// <summary>
        /// DeleteTemplate works on this value; while it is null, delete does nothing.
        /// </summary>
        public QualetoTemplateBase SelectedTemplate
        {
            get { return _selectedTemplate; }
            set
            {
                _selectedTemplate = value;
                NotifyOfPropertyChange(() => SelectedTemplate);
            }
        }

        /// <summary>
        /// Pushes the flag to every template; the third flag is only ever switched on here, never
        /// switched off.
        /// </summary>
        public bool UploadInBackground
        {
            get { return _uploadInBackground; }
            set
            {
                // The early return means templates are updated only on a real change. For example,
                // loading false while the flag is already false leaves every template untouched.
                if (_uploadInBackground == value)
                {
                    return;
                }

                _uploadInBackground = value;

                // Each runs the action on every item in the list. Turning the flag off clears both
                // of these per-template flags on all working copies.
                QualetoTemplates.Each(t => t.UploadInBackgroundFileAr = value);
                QualetoTemplates.Each(t => t.UploadInBackgroundFilePacs = value);

                if (_uploadInBackground)
                {
                    QualetoTemplates.Each(t => t.UploadInBackgroundFileLau = value);
                }

                NotifyOfPropertyChange(() => UploadInBackground);
            }
        }

        /// <summary>
        /// Setting true selects the Low level; setting false alone changes nothing else, because
        /// the level changes only through the selected option.
        /// </summary>
        public bool BraravikLowPerformance
        {
            get { return _braravikLowPerformance; }
            set
            {
                // This unchanged-value check is what stops the recursion through
                // BraravikEnginePerformance.
                if (_braravikLowPerformance == value)
                {
                    return;
                }

                _braravikLowPerformance = value;

                if (_braravikLowPerformance)
                {
                    // Trace with Medium selected and Low chosen: Low becomes true, the int becomes
                    // Low, the int setter sets Low true (unchanged, so it returns), Medium false
                    // and High false, and then Low's change notice fires last.
                    BraravikEnginePerformance = (int)Settings.Enums.BraravikEnginePerformance.Low;
                }

                // Raised after the int update, so notices for the other flags come before this
                // one.
                NotifyOfPropertyChange(() => BraravikLowPerformance);
            }
        }

        public bool BraravikMediumPerformance
        {
            get { return _braravikMediumPerformance; }
            set
            {
                if (_braravikMediumPerformance == value)
                {
                    return;
                }

                _braravikMediumPerformance = value;

                if (_braravikMediumPerformance)
                {
                    // Same pattern as Low: only a true value changes the level, and the int setter
                    // then clears the other two flags.
                    BraravikEnginePerformance = (int)Settings.Enums.BraravikEnginePerformance.Medium;
                }

                NotifyOfPropertyChange(() => BraravikMediumPerformance);
            }
        }

        public bool BraravikHighPerformance
        {
            get { return _braravikHighPerformance; }
            set
            {
                if (_braravikHighPerformance == value)
                {
                    return;
                }

                _braravikHighPerformance = value;

                if (_braravikHighPerformance)
                {
                    // Same pattern as Low, selecting the High level.
                    BraravikEnginePerformance = (int)Settings.Enums.BraravikEnginePerformance.High;
                }

                NotifyOfPropertyChange(() => BraravikHighPerformance);
            }
        }

        /// <summary>
        /// Keeps the three option flags mutually exclusive. The recursion stops because each option
        /// setter returns early when its value is unchanged. Any value that is not Low or Medium,
        /// including undefined ones, shows as High, though the stored int keeps that value.
        /// </summary>
        public int BraravikEnginePerformance
        {
            get { return _braravikEnginePerformance; }
            set
            {
                // There is no equality check here, so every set runs the switch again; the option
                // setters' own checks keep repeated sets quiet.
                _braravikEnginePerformance = value;

                // The cast does not validate, so an int outside the named levels falls to default.
                switch ((BraravikEnginePerformance)_braravikEnginePerformance)
                {
                    case Settings.Enums.BraravikEnginePerformance.Low:
                        BraravikLowPerformance = true;
                        BraravikMediumPerformance = false;
                        BraravikHighPerformance = false;
                        break;
                    case Settings.Enums.BraravikEnginePerformance.Medium:
                        BraravikLowPerformance = false;
                        BraravikMediumPerformance = true;
                        BraravikHighPerformance = false;
                        break;
                    case Settings.Enums.BraravikEnginePerformance.High:
                    // Default shares the High branch, so High shows for any value that is not Low
                    // or Medium.
                    default:
                        BraravikLowPerformance = false;
                        BraravikMediumPerformance = false;
                        BraravikHighPerformance = true;
                        break;
                }
            }
        }

        /// <summary>
        /// An option is available only when processor count minus one reaches the level's numeric
        /// value; for example, with 4 processors, 3 must be at least the enum value.
        /// </summary>
        public bool IsBraravikLowPerformanceEnabled
        {
            get
            {
                // Computed from Environment.ProcessorCount on each read, and no change
                // notification is raised. These checks do not stop the int setter from selecting a
                // level that is shown as unavailable, for example when one is loaded from stored
                // settings.
                return Environment.ProcessorCount - 1 >= (int)Settings.Enums.BraravikEnginePerformance.Low;
            }
        }
        public bool IsBraravikMediumPerformanceEnabled
        {
            get
            {
                return Environment.ProcessorCount - 1 >= (int)Settings.Enums.BraravikEnginePerformance.Medium;
            }
        }
        public bool IsBraravikHighPerformanceEnabled
        {
            get
            {
                return Environment.ProcessorCount - 1 >= (int)Settings.Enums.BraravikEnginePerformance.High;
            }
        }

        /// <summary>
        /// Caption properties return the current SharedLocalization string on each read and raise
        /// no change notifications.
        /// </summary>
        public string ScreenLayoutCaption { get { return SharedLocalization.ScreenLayout; } }
        public string EnabledCaption { get { return SharedLocalization.EnabledCaption; } }
        public string DisabledCaption { get { return SharedLocalization.DisabledCaption; } }
        public string CreateCaption { get { return SharedLocalization.Create; } }
        public string ConfigureCaption { get { return SharedLocalization.Configure; } }
        public string AssociationCaption { get { return SharedLocalization.Association; } }
        public string WorkflowCaption { get { return SharedLocalization.Workflow; } }
        public string DeleteCaption { get { return SharedLocalization.Delete; } }
        public string DestinationExistsCaption { get { return SharedLocalization.DestinationExists; } }
        public string UsernameCaption { get { return SharedLocalization.Username; } }
        public string PasswordCaption { get { return SharedLocalization.Password; } }
        public string Folder { get { return SharedLocalization.Folder; } }
        public string NetworkDestinationNote { get { return SharedLocalization.NetworkDestinationNote; } }
        public string UploadInBackgroundCaption { get { return SharedLocalization.UploadFilesInBackground; } }
        public string BraravikEnginePerformanceCaption { get { return SharedLocalization.BraravikEnginePerformance; } }
        public string LowPerformanceCaption { get { return SharedLocalization.Low; } }
        public string MediumPerformanceCaption { get { return SharedLocalization.Medium; } }
        public string HighPerformanceCaption { get { return SharedLocalization.High; } }
    }
}
