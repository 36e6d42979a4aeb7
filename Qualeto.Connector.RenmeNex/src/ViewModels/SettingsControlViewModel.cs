/*
 * Backs the connector settings form by loading the repository's document types and their property
 * definitions. The user picks a root type, an applied type, a target folder, a file title and an
 * append mode, and these choices are written back into the shared RenmeNexConnectorSettings
 * object. The constructor wires the commands and starts Initialize, which must finish building the
 * type tree before it can match the stored ids against it. Selecting a root type rebuilds Fields
 * and ChildDocumentTypes and resets the applied title, so Initialize assigns the root first and
 * the applied selection second. Save copies the edited values and the Fields entries into the
 * settings object and then raises SavedEvent.
 */
namespace Qualeto.Connector.RenmeNex.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Qualeto.Connector.RenmeNex.Api.Classes;
    using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
    using Qualeto.Connector.RenmeNex.Api.Interfaces;
    using Qualeto.Connector.RenmeNex.Helpers;
    using Qualeto.Connector.RenmeNex.Models;
    using Qualeto.Connector.RenmeNex.Properties;
    using Qualeto.Connector.RenmeNex.Views;
    using Qualeto.Types;
    using NLog;
    using ZallaLor.Client.Ui.Common;
    using ZallaLor.Client.Ui.Common.ViewModels;

    /// <summary>
    /// Implements IDataErrorInfo so bound text boxes can show validation messages for the folder
    /// path and the file title through the indexer below.
    /// </summary>
    public class SettingsControlViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly RenmeNexConnectorSettings _settings;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IConnection _connection;
        /// <summary>
        /// Replaced by Cancel after each cancellation; the load reads the token from whichever
        /// source is current when it runs.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private bool _isBusy;
        private string _isBusyContent;
        private bool _isRootDropDownOpen;
        private bool _isAppliedDropDownOpen;
        private string _targetFolderPath;
        private string _selectedFileTitle;
        private DocumentTypeTreeItem _selectedRootDocumentType;
        private bool _hasRequiredFields;
        private string _selectedRootDocumentTypeTitle;
        private DocumentTypeTreeItem _selectedAppliedDocumentType;
        private string _selectedAppliedDocumentTypeTitle;
        /// <summary>
        /// Filled directly by Enum.TryParse in Initialize, which leaves it at the enum's default
        /// value when the stored string is not a FileAction name.
        /// </summary>
        private FileAction _appendSetting;

        public event Action<object, EventArgs> SavedEvent;

        public SettingsControlViewModel()
            : base(null)
        {
        }

        public SettingsControlViewModel(Window owner, IConnection connection, RenmeNexConnectorSettings settings)
            : base(owner)
        {
            _settings = settings;
            _connection = connection;
            _cancellationTokenSource = new CancellationTokenSource();
            // Save stays disabled while loading is in progress and while any field reports a
            // validation error; with no fields loaded, All returns true and only IsBusy decides.
            SaveCommand = new RelayCommand((Save), o => !IsBusy && Fields.All(field => !field.HasErrors));
            GetFolderNameCommand = new RelayCommand(GetFolder, o => !IsBusy);
            GetFieldExpressionCommand = new RelayCommand(GetFieldExpression);
            // Initialize is async void, so the constructor returns before the document types have
            // been loaded.
            Initialize();
        }

        private void GetFieldExpression(object obj)
        {
        }

        /// <summary>
        /// Restores the form from the stored settings once the type tree exists. The root id is
        /// searched through the whole tree, and if it is not found nothing else is selected. The
        /// applied type is then restored in one of three ways: the root itself when the ids match,
        /// bracketed text kept verbatim as the title, or a direct child of the root matched by id
        /// ignoring case. A stored id matching none of these leaves the title that the root
        /// selection set.
        /// </summary>
        public async void Initialize()
        {
            await LoadDocumentTypes();
            TargetFolderPath = _settings.DestinationFolder;
            SelectedFileTitle = _settings.DestinationFileTitle;
            FolderSource = _settings.FolderSource;
            // TryParse writes the backing field without notifying, so the next line assigns the
            // property to itself to raise PropertyChanged.
            Enum.TryParse(_settings.AppendingEnabled, out _appendSetting);
            AppendSetting = _appendSetting;

            var match = FindDocumentTreeItem(_settings.RootDocumentType, DocumentTypes);
            if (match == null) return;

            // The root setter sets the applied title to the root's display value unless that title
            // already starts with '['.
            SelectedRootDocumentType = match;

            // If the applied document type is the same as the root document type return
            if (_settings.AppliedDocumentType.Equals(match.Id))
            {
                SelectedAppliedDocumentType = match;
                return;
            }

            // Special case where Autodetect was stored instead of a class
            if (_settings.AppliedDocumentType.Contains("[") && _settings.AppliedDocumentType.Contains("]"))
            {
                // Assigned after the root selection so the root setter's own title update cannot
                // overwrite the bracketed value.
                SelectedAppliedDocumentTypeTitle = _settings.AppliedDocumentType;
                return;
            }

            // Only direct children of the root are searched, and SingleOrDefault throws if more
            // than one child matches the id.
            var startMatch = match.Children.
                SingleOrDefault(d => string.Compare(d.Id, _settings.AppliedDocumentType, StringComparison.CurrentCultureIgnoreCase) == 0);
            if (startMatch != null)
            {
                SelectedAppliedDocumentType = startMatch;
            }
        }

        /// <summary>
        /// Depth-first search in which each item is compared before its children, so the first
        /// match in that order wins. Returns null when no item matches.
        /// </summary>
        private static DocumentTypeTreeItem FindDocumentTreeItem(string name, IEnumerable<DocumentTypeTreeItem> collection)
        {
            foreach (var module in collection)
            {
                if (string.Compare(module.Id, name, StringComparison.CurrentCultureIgnoreCase) == 0) return module;
                
                var child = FindDocumentTreeItem(name, module.Children);
                if (child != null) return child;
            }

            return null;
        }
        
        /// <summary>
        /// Fetches every repository type, then requests each type's properties one at a time on a
        /// pool thread, and afterwards builds the tree into DocumentTypes. The finally block clears
        /// the busy flag on every path. A cancellation ends the load silently with DocumentTypes
        /// unchanged. Any other error is logged and shown in an alert, using the inner exception's
        /// message when there is one.
        /// </summary>
        private async Task LoadDocumentTypes()
        {
            IsBusyContent = Resources.LoadingDocumentTypes;
            IsBusy = true;
            try
            {
                var documentTypes = new List<ClassEntry>();
                await Task.Run(async () =>
                {
                    var metadataService = new MetadataService(_connection as Connection);
                    var types = await metadataService.GetRepositoryTypes(_cancellationTokenSource.Token, "dv", null);
                    foreach (var type in types)
                    {
                        var properties = await metadataService.GetProperties(type.Name, _cancellationTokenSource.Token);
                        // Keys the properties by name; ToDictionary throws on a repeated name,
                        // which ends the whole load through the general catch.
                        type.Properties = properties.ToDictionary(prop => prop.Name);
                        documentTypes.Add(type);
                    }
                    IsBusy = false;
    
                }, _cancellationTokenSource.Token);
                // Runs only after the await, so the tree is built from the complete list and never
                // while the background loop is still adding to it.
                DocumentTypeTree.Build(documentTypes, DocumentTypes);
            }
            catch (OperationCanceledException) 
            { 
                // Ignore 
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Logger.Error(ex.InnerException?.Message ?? ex.Message);
                TelerikWindowManager.Alert("RenmeNex", ex.InnerException?.Message ?? ex.Message, null, Resources.OkButtonLabel);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Replaces Fields with one entry per property of the class, leaving out any property whose
        /// key contains "cm". Mandatory properties get a leading "*" in their title. The expression
        /// is the property's default value when it has one. Otherwise it comes from the saved field
        /// of the same name, compared ignoring case, and stays null when none was saved.
        /// </summary>
        private void LoadDocumentTypeFields(ClassEntry classEntry)
        {
            if (classEntry == null) return;
            Fields.Clear();
            foreach (var propertyDefinition in classEntry.Properties)
            {
                if (propertyDefinition.Key.Contains("cm")) continue;
                Fields.Add(new DocumentField
                {
                    Name = propertyDefinition.Value.Name,
                    Title =  propertyDefinition.Value.IsMandatory ? "*" + FormatDvFieldTitle(propertyDefinition.Value.Title) : FormatDvFieldTitle(propertyDefinition.Value.Title),
                    Expression = string.IsNullOrEmpty(propertyDefinition.Value.DefaultValue) ? _settings.Fields.SingleOrDefault(f => string.Compare(f.Name, propertyDefinition.Value.Name, StringComparison.InvariantCultureIgnoreCase) == 0)?.Expression : propertyDefinition.Value.DefaultValue,
                    Constraint = propertyDefinition.Value.Constraints.FirstOrDefault(),
                    DataType = propertyDefinition.Value.DataType,
                    IsMandatory = propertyDefinition.Value.IsMandatory,
                    DefaultValue = propertyDefinition.Value.DefaultValue
                });
            }
        }

        /// <summary>
        /// Returns the text after the first underscore when the title contains "[**]", so
        /// "x[**]_Due date" gives "Due date". Without an underscore, IndexOf yields -1 and
        /// Substring(0) keeps the whole title. An underscore at the very end yields an empty
        /// string, and the original title is returned instead.
        /// </summary>
        private string FormatDvFieldTitle(string title)
        {
            string metaTitle = "";
            if (!string.IsNullOrEmpty(title) && title.Contains("[**]"))
            {
                var underScore = title.IndexOf('_');
                    metaTitle = title.Substring(underScore + 1);
            }
            return string.IsNullOrEmpty(metaTitle) ? title : metaTitle;
        }

        public FolderSource FolderSource { get; set; }
        
        /// <summary>
        /// Cancels any running load and installs a fresh source, because a cancelled source stays
        /// cancelled and later loads would otherwise start cancelled.
        /// </summary>
        public void Cancel()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Opens the folder picker at the current path and source. When the dialog is confirmed,
        /// the folder source is taken even if no folder was returned, and in that case the path
        /// keeps its old value.
        /// </summary>
        private void GetFolder(object obj)
        {
            var folders = new Folders(Owner, _connection, TargetFolderPath, FolderSource);
            var result = folders.ShowDialog();
            if (result != null && result.Value && folders.Folder != null)
            {
                TargetFolderPath = folders.Folder;
            }
            if (result != null && result.Value)
                FolderSource = folders.FolderSource;
        }

        /// <summary>
        /// Requires a non-blank file title and a selected root type, showing an alert and leaving
        /// the settings untouched otherwise. An applied title containing both '[' and ']' is stored
        /// as-is, matching how Initialize reads it back. Otherwise the applied id is stored,
        /// falling back to the root id when no applied type is selected.
        /// </summary>
        private void Save(object obj)
        {
            if (string.IsNullOrWhiteSpace(SelectedFileTitle))
            {
                TelerikWindowManager.Alert("RenmeNex", Resources.EnterTitle, null, Resources.OkButtonLabel);
                return;
            }

            if (SelectedRootDocumentType == null)
            {
                TelerikWindowManager.Alert("RenmeNex", Resources.SelectRootDocumentType, null, Resources.OkButtonLabel);
                return;
            }

            _settings.DestinationFolder = TargetFolderPath;
            _settings.DestinationFileTitle = SelectedFileTitle;
            _settings.RootDocumentType = SelectedRootDocumentType.Id;
            _settings.AppendingEnabled = AppendSetting.ToString();
            _settings.FolderSource = FolderSource;

            if (!string.IsNullOrWhiteSpace(SelectedAppliedDocumentTypeTitle) &&
                SelectedAppliedDocumentTypeTitle.Contains("[") &&
                SelectedAppliedDocumentTypeTitle.Contains("]"))
            {
                _settings.AppliedDocumentType = SelectedAppliedDocumentTypeTitle;
            }
            else
            {
                _settings.AppliedDocumentType = SelectedAppliedDocumentType?.Id ?? SelectedRootDocumentType?.Id;
            }

            // The settings' field list is replaced wholesale with the current Fields entries, in
            // their order.
            _settings.Fields.Clear();
            foreach (var field in Fields)
            {
                _settings.Fields.Add(field);
            }

            // Raised only after every value has been written, so handlers see the complete
            // settings.
            OnSavedEvent();
        }

        private void OnSavedEvent()
        {
            SavedEvent?.Invoke(this, EventArgs.Empty);
        }

        public bool IsBusy
        {
            get => _isBusy;
            // Also assigned from the pool thread in LoadDocumentTypes, and read by the CanExecute
            // checks of SaveCommand and GetFolderNameCommand.
            set => SetNotifyingProperty(() => IsBusy, ref _isBusy, value);
        }

        public string IsBusyContent
        {
            get => _isBusyContent;
            set => SetNotifyingProperty(() => IsBusyContent, ref _isBusyContent, value);
        }

        public bool IsRootDropDownOpen
        {
            get => _isRootDropDownOpen;
            set
            {
                _isRootDropDownOpen = value;
                OnPropertyChanged(nameof(IsRootDropDownOpen));
            }
        }

        public bool IsAppliedDropDownOpen
        {
            get => _isAppliedDropDownOpen;
            set
            {
                _isAppliedDropDownOpen = value;
                OnPropertyChanged(nameof(IsAppliedDropDownOpen));
            }
        }

        /// <summary>
        /// Top level of the document type tree, filled by DocumentTypeTree.Build; Initialize
        /// searches it recursively for the stored root id.
        /// </summary>
        public ObservableCollection<DocumentTypeTreeItem> DocumentTypes { get; } = new ThreadSafeObservableCollection<DocumentTypeTreeItem>();
        
        public string TargetFolderPath
        {
            get => _targetFolderPath;
            set
            {
                _targetFolderPath = value;
                OnPropertyChanged(nameof(TargetFolderPath));
            }
        }

        public string SelectedFileTitle
        {
            get => _selectedFileTitle;
            set
            {
                _selectedFileTitle = value;
                OnPropertyChanged(nameof(SelectedFileTitle));
            }
        }
        
        /// <summary>
        /// Each assignment, including null, reloads dependent state in a fixed order. Fields are
        /// reloaded from the item's RelationalObject and are kept as they were when it has none.
        /// ChildDocumentTypes is reset to hold just the selected root, HasRequiredFields is
        /// recomputed and the applied title is reconciled. With a null root, ChildDocumentTypes
        /// ends empty and HasRequiredFields keeps its previous value.
        /// </summary>
        public DocumentTypeTreeItem SelectedRootDocumentType
        {
            get => _selectedRootDocumentType;
            set
            {
                _selectedRootDocumentType = value;
                OnPropertyChanged(nameof(SelectedRootDocumentType));
                // IsAppliedDocumentTypeEnabled is computed from the root and has no setter, so its
                // change must be announced here.
                OnPropertyChanged(nameof(IsAppliedDocumentTypeEnabled));
                if (SelectedRootDocumentType != null) SelectedRootDocumentTypeTitle = _selectedRootDocumentType?.DisplayValue;
                if (_selectedRootDocumentType?.RelationalObject != null) LoadDocumentTypeFields(_selectedRootDocumentType.RelationalObject);
                ChildDocumentTypes.Clear();
                if (SelectedRootDocumentType != null)
                {
                    HasRequiredFields = CheckForRequiredFields();
                    ChildDocumentTypes.Add(SelectedRootDocumentType);
                }

                SetSelectedAppliedDocumentTypeTitle(value);

                IsRootDropDownOpen = false;
                IsAppliedDropDownOpen = false;
            }
        }

        public bool HasRequiredFields
        {
            get => _hasRequiredFields;
            set
            {
                _hasRequiredFields = value;
                OnPropertyChanged(nameof(HasRequiredFields));
            }
        }

        /// <summary>
        /// Returns true as soon as any child of the root has a mandatory property. It must only be
        /// called when a root is selected.
        /// </summary>
        private bool CheckForRequiredFields()
        {
            foreach (var obj in SelectedRootDocumentType.Children)
            {
                if (obj.Properties.Any(prop => prop.IsMandatory)) return true;
            }

            return false;
        }

        /// <summary>
        /// Receives the new root value, which may be null; in that case
        /// IsAppliedDocumentTypeEnabled is false, the Children check is skipped and the title
        /// becomes null.
        /// </summary>
        private void SetSelectedAppliedDocumentTypeTitle(DocumentTypeTreeItem rootDocumentType)
        {
            // If autodetect was stored in settings and this item is an AIS object return
            if (SelectedAppliedDocumentTypeTitle != null && SelectedAppliedDocumentTypeTitle.StartsWith("["))
                return;

            // If there are no applied document types, or the current selected applied document type's title
            // does not match any child of this item, overwrite it since this is triggered on SelectedRootDocumentType
            // change. In this case, just use the display value and set it as the SelectedAppliedDocumentTypeTitle
            if (!IsAppliedDocumentTypeEnabled || rootDocumentType.Children.All(c => String.CompareOrdinal(c.DisplayValue, SelectedAppliedDocumentTypeTitle) != 0))
            {
                SelectedAppliedDocumentTypeTitle = rootDocumentType?.DisplayValue;
            }
        }

        public string SelectedRootDocumentTypeTitle
        {
            get => _selectedRootDocumentTypeTitle;
            set
            {
                _selectedRootDocumentTypeTitle = value;
                OnPropertyChanged(nameof(SelectedRootDocumentTypeTitle));
            }
        }

        public DocumentTypeTreeItem SelectedAppliedDocumentType
        {
            get => _selectedAppliedDocumentType;
            set
            {
                _selectedAppliedDocumentType = value;
                OnPropertyChanged(nameof(SelectedAppliedDocumentType));
                // Clearing the applied type also clears its title, which drops any bracketed
                // value; Save then stores the root id instead.
                SelectedAppliedDocumentTypeTitle = _selectedAppliedDocumentType?.DisplayValue;
                IsRootDropDownOpen = false;
                IsAppliedDropDownOpen = false;
            }
        }

        public string SelectedAppliedDocumentTypeTitle
        {
            get => _selectedAppliedDocumentTypeTitle;
            set
            {
                _selectedAppliedDocumentTypeTitle = value;
                OnPropertyChanged(nameof(SelectedAppliedDocumentTypeTitle));
            }
        }

        /// <summary>
        /// False when no root is selected or the root has no children.
        /// </summary>
        public bool IsAppliedDocumentTypeEnabled => SelectedRootDocumentType?.Children?.Any() ?? false;

        public FileAction AppendSetting
        {
            get => _appendSetting;
            set
            {
                _appendSetting = value;
                OnPropertyChanged(nameof(AppendSetting));
            }
        }

        public ICommand SaveCommand { get; set; }

        public ICommand GetFolderNameCommand { get; set; }
        

        public ICommand GetFileTitleCommand { get; set; }
        
        public ICommand GetFieldExpressionCommand { get; set; }
        
        public ICommand GetSelectedAppliedDocumentTypeCommand { get; set; }
        
        public ObservableCollection<DocumentTypeTreeItem> ChildDocumentTypes { get; } = new ThreadSafeObservableCollection<DocumentTypeTreeItem>();

        public ObservableCollection<DocumentField> Fields { get; } = new ThreadSafeObservableCollection<DocumentField>();

        /// <summary>
        /// No object-level error is reported; errors come only per property through the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Only TargetFolderPath and SelectedFileTitle are validated; a null name or any other name
        /// reports no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == null) return null;
                if (columnName == "TargetFolderPath")
                {
                    return TextBoxErrorValidation(TargetFolderPath, IllegalUtils.IllegalCharsFolderPath);
                }

                if (columnName == "SelectedFileTitle")
                {
                    return TextBoxErrorValidation(SelectedFileTitle, IllegalUtils.IllegalCharsFileTitle);
                }

                return null;
            }
        }

        // Check to see if we have entered any illegal characters into the textbox
        private string TextBoxErrorValidation(string property, Regex illegalsPattern)
        {
            // An empty value counts as valid here; Save rejects a blank title separately, while an
            // empty folder path is accepted.
            if (string.IsNullOrEmpty(property))
                return null;

            if (illegalsPattern.IsMatch(property))
                return "The name contains illegal characters.";

            return null; 
        }

        /// <summary>
        /// The remaining properties expose localized strings from Resources for binding.
        /// </summary>
        public string FieldTitleColumnHeading => Resources.FieldTitleColumnHeading;

        public string ValueColumnHeading => Resources.ValueColumnHeading;

        public string AssignHeading => Resources.AssignHeading;

        public string DestinationExistsHeading => Resources.DestinationExistsHeading;

        public string OverwriteRadioButtonLabel => Resources.OverwriteRadioButtonLabel;

        public string AppendRadioButtonLabel => Resources.AppendRadioButtonLabel;

        public string PrependRadioButtonLabel => Resources.PrependRadioButtonLabel;

        public string AbortRadioButtonLabel => Resources.AbortRadioButtonLabel;

        public string TargetFolderLabel => Resources.TargetFolderLabel;

        public string UploadFileTitleLabel => Resources.UploadFileTitleLabel;

        public string RootDocumentTypeLabel => Resources.RootDocumentTypeLabel;

        public string AppliedDocumentTypeLabel => Resources.AppliedDocumentTypeLabel;

        public string FieldMappingsLabel => Resources.FieldMappingsLabel;

        public string OkButtonLabel => Resources.OkButtonLabel;

        public string CancelButtonLabel=> Resources.Cancel;

        public string Required => Resources.Required;
    }
}
