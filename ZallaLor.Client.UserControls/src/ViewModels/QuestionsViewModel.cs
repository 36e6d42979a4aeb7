/*
 * Drives a screen where the user picks a template source and a template, answers the questions it
 * defines, and then sends those answers to the server. Templates come from a cache and are turned
 * into view models on a worker thread. Choosing a template rebuilds the global and template
 * question lists. Reloading connector metadata rebuilds the file-system, connector and folder
 * question lists from the selected Qualeto template's source. Event handlers, busy flags and
 * SetCanSendToServer all feed a shared set of Can/Show/icon properties, which NotifyCan refreshes
 * together, and SendToServer publishes every non-blank answer as one SendToServerEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Qualeto.Connector.RenmeNex;
using Qualeto.Connector.RenmeNex.Models;
using Qualeto.Connectors;
using Qualeto.Question;
using Qualeto.Question.Models;
using Qualeto.Types;

using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.Ui.Common.ViewModels;
using ZallaLor.Client.UserControls.Properties;
using Qualeto.CSCommon.Licensing;

using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.UserControls.ViewModels
{
    using System.Windows.Input;
    using System.Windows.Threading;
    using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;

    public partial class QuestionsViewModel: Screen, IQuestionsScreen,
                                     IHandle<ToolbarButtonEvent>,
                                     IHandle<UpdateRequiredEvent>,
                                     IHandle<FileRepositoryFileEvent>,
                                     IHandle<IsBusyEvent>,
                                     IHandle<WindowClosedEvent>,
                                     IHandle<ClearAnsweredQuestionsEvent>,
                                     IHandle<CheckUploadCompositionEvent>
    {
        #region Variables

        private static readonly Logger                                      Logger                                = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Each TemplateViewModel wraps one cached template. LoadTemplatesAsync refills the list in
        /// name order, so earlier instances are dropped on every reload.
        /// </summary>
        private readonly        BindableCollection<TemplateViewModel>       _templates                            = new BindableCollection<TemplateViewModel>();
        private readonly        BindableCollection<IQuestionScreen>         _globalQuestions                      = new BindableCollection<IQuestionScreen>();
        private readonly        BindableCollection<IQuestionScreen>         _templateQuestions                    = new BindableCollection<IQuestionScreen>();
        private readonly        BindableCollection<IQuestionScreen>         _fileSystemQuestions                  = new BindableCollection<IQuestionScreen>();
        private readonly        BindableCollection<IQuestionScreen>         _connectorQuestions                   = new BindableCollection<IQuestionScreen>();
        /// <summary>
        /// Holds at most the single folder-tree question built by LoadConnectorFolderTree.
        /// </summary>
        private readonly        BindableCollection<IQuestionScreen>         _dvFolderConnectorQuestions           = new BindableCollection<IQuestionScreen>();
        /// <summary>
        /// Replaced wholesale by ReloadConnectorMetadata for RenmeNex connectors.
        /// LoadConnectorMetaData turns each entry into connector questions.
        /// </summary>
        public                  ObservableCollection<PropertyDefinition>    DvConnectorMetadataTypes              = new ObservableCollection<PropertyDefinition>();
        /// <summary>
        /// Replaced by the folder list fetched during a RenmeNex reload, then handed to the
        /// folder-tree question.
        /// </summary>
        public                  ThreadSafeObservableCollection<UserFolder>  DvConnectorFolders                    = new ThreadSafeObservableCollection<UserFolder>();
        private readonly        IEventAggregator                            _eventAggregator;
        private readonly        IWebService                                 _webService;
        private readonly        ITemplatesCache                             _templatesCache;
        private readonly        IOutputSettings                             _outputSettings;
        private readonly        IPersistence<IOutputSettings>               _outputSettingsPersistence;
        private readonly        IFileRepository                             _fileRepository;
        /// <summary>
        /// Recreated on every SetIsBusy call. IsBusy only becomes true if this timer ticks before
        /// the work ends.
        /// </summary>
        private                 DispatcherTimer                             _isBusyTimer;
        private                 IQuestionScreen                             _dvFolderQuestion;
        /// <summary>
        /// Set by UploadOption or CheckUploadCompositionEvent and sent with each SendToServerEvent.
        /// Until one of those runs, it holds the enum's default value.
        /// </summary>
        private                 UploadOption                                _uploadOption;
        private                 bool                                        _isBusy;
        private                 bool                                        _uploadCompositionRadio;
        private                 bool                                        _uploadAllAndCompositionRadio;
        private                 QualetoTemplateBase                          _selectedQualetoTemplate;
        private readonly        ICommand                                    _uploadOptionCommandBinding;
        private                 bool                                        _canSendToServer;
        private                 TemplateViewModel                           _selectedTemplate;
        private                 bool                                        _isReloadLoading;
        private readonly        ICommand                                    _selectFolderCommand;
        private readonly        ICommand                                    _downloadTemplatesCommand;
        private readonly        ICommand                                    _clearAnswersCommand;
        private readonly        ICommand                                    _sendToServerCommand;
        private readonly        ICommand                                    _reloadTemplatesCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Sets no services, so any member that reaches the event aggregator, web service, caches
        /// or settings needs the other constructor.
        /// </summary>
        public QuestionsViewModel()
        {
            CanSendToServer = true;
        }

        public QuestionsViewModel(IEventAggregator eventAggregator, IWebService webService, ITemplatesCache templatesCache, IOutputSettings outputSettings, IPersistence<IOutputSettings> outputSettingsPersistence, IFileRepository fileRepository, IQualetoTemplatesSettings qualetoTemplatesSettings)
        {
            _eventAggregator           = eventAggregator;
            // Subscribing here means the IHandle methods can run as soon as this constructor has
            // started, even before the remaining fields are assigned.
            eventAggregator.Subscribe(this);
            _webService                = webService;
            _templatesCache            = templatesCache;
            _outputSettings            = outputSettings;
            _outputSettingsPersistence = outputSettingsPersistence;
            _fileRepository            = fileRepository;
            _webService.StatusUpdate  += WebServiceOnStatusUpdate;
            // Download is only offered while IsBusy is false. Send is gated by CanSendToServer,
            // which SetCanSendToServer recomputes.
            _downloadTemplatesCommand             = new RelayCommand(DownloadTemplatesCommandExecute, o => CanDownloadTemplates);
            _clearAnswersCommand                  = new RelayCommand(ClearAnswersCommandExecute, o=>CanClearValues);
            _sendToServerCommand                  = new RelayCommand(SendToServerCommandExecute, DoCanSendToServerCheck);
            _uploadOptionCommandBinding           = new RelayCommand( UploadOption );
            _reloadTemplatesCommand               = new RelayCommand( ReloadConnectorMetadata );
            QualetoTemplates            = qualetoTemplatesSettings.QualetoTemplates;
        }

        #endregion
        
        /// <summary>
        /// Forwards each web service progress message as a busy status message, so the status area
        /// shows it while calls run.
        /// </summary>
        private void WebServiceOnStatusUpdate(object sender, string message)
        {
            _eventAggregator.PublishOnCurrentThread(new StatusMessageEvent(true, message));
        }

        #region Command Implementations

        private bool DoCanSendToServerCheck(object obj)
        {
            return CanSendToServer;
        }

        private void SendToServerCommandExecute(object obj)
        {
            SendToServer();
        }

        private void ClearAnswersCommandExecute(object obj)
        {
            ClearValues();
        }

        public void Handle(ClearAnsweredQuestionsEvent message)
        {
            ClearValues();
        }

        private async void DownloadTemplatesCommandExecute(object obj)
        {
            await DownloadTemplates();
        }

        /// <summary>
        /// The index chooses the status bar slot. This class uses slot 1 for the server address,
        /// slot 3 for the template count and slot 9 for download progress.
        /// </summary>
        private void UpdateStatusBar(int index, string caption, string value)
        {
            _eventAggregator.PublishOnCurrentThread(new StatusBarUpdateEvent(index, caption, value));
        }

        /// <summary>
        /// Same as the overload above, but the value only stays shown for the given lifetime;
        /// DownloadTemplates uses 5 seconds.
        /// </summary>
        private void UpdateStatusBar(int index, string caption, string value, TimeSpan lifetimeTimeSpan)
        {
            _eventAggregator.PublishOnCurrentThread(new StatusBarUpdateEvent(index, caption, value, lifetimeTimeSpan));
        }

        /// <summary>
        /// Startup load. The cache is emptied first, so an unlicensed client ends up with no
        /// templates. The license check happens before Load/UpdateAsync, so no fetch runs in that
        /// case.
        /// </summary>
        public async Task InitialiseTemplatesAsync()
        {
            await DoTask(async () =>
            {
                UpdateStatusBar(3, Resources.TemplatesFetchingCaption, string.Empty);
                _eventAggregator.PublishOnCurrentThread(new StatusMessageEvent(true, Resources.BusyReloadCaption));
                _templatesCache.Items.Clear();
                if (LicenseState.Current != LicenseStatus.Licensed)
                {
                    return;
                }
                // Load is called before UpdateAsync so the update works on the locally loaded
                // items. LoadTemplatesAsync then copies the result into the bound list.
                _templatesCache.Load(); await _templatesCache.UpdateAsync();
                await LoadTemplatesAsync();
            });
            _eventAggregator.PublishOnCurrentThread(new StatusMessageEvent(false));
            // Reselects the template saved by the WindowClosedEvent handler, but only when the
            // user setting allows auto-selection and a GUID was stored.
            if (_outputSettings.AutoSelectedLastTemplate && !string.IsNullOrWhiteSpace(_outputSettings.LastTemplateGuid))
            {
                SelectTemplate(_outputSettings.LastTemplateGuid);
            }
        }
        
        /// <summary>
        /// User-triggered refresh. It keeps the current selection across the reload and reports the
        /// number of templates fetched.
        /// </summary>
        public async Task DownloadTemplates()
        {
            // Captured before the reload, because LoadTemplatesAsync replaces every
            // TemplateViewModel. The old instance is only used for its GUID.
            var selectedTemplate = SelectedTemplate;
            await DoTask(async () =>
            {
                UpdateStatusBar(9, Resources.TemplateDownloadingCaption, Resources.DownloadTemplatesBusyMessage);
                _eventAggregator.PublishOnCurrentThread(new StatusMessageEvent(true, Resources.BusyReloadCaption));
                _templatesCache.Load();
                await _templatesCache.UpdateAsync();
                var count = await LoadTemplatesAsync();
                UpdateStatusBar(9, Resources.TemplateDownloadingCaption, string.Format(Resources.TemplatesDownloadedStatusFormat, count), TimeSpan.FromSeconds(5));
            });
            _eventAggregator.PublishOnCurrentThread(new StatusMessageEvent(false));
            // Matching by GUID puts the selection back on the new instance. If that template is
            // gone, SelectTemplate clears the selection and all question lists.
            if (selectedTemplate != null)
            {
                SelectTemplate(selectedTemplate.TemplateGuid);
            }
        }
        /// <summary>
        /// The comparison is case-sensitive. SingleOrDefault throws InvalidOperationException if
        /// two templates share a GUID, and that exception is not caught here.
        /// </summary>
        private void SelectTemplate(String templateGuid)
        {
            var template = _templates.SingleOrDefault(t => string.Compare(t.TemplateGuid, templateGuid) == 0);
            if (template != null)
            {
                SelectedTemplate            = template;
            } else
            {
                // SelectedTemplate's setter leaves the question lists alone when given null, so
                // they are cleared here explicitly.
                SelectedTemplate            = null;
                GlobalQuestions.Clear();
                TemplateQuestions.Clear();
                FileSystemQuestions.Clear();
                ConnectorQuestions.Clear();
                DVFolderConnectorQuestions.Clear();
            }
        }

        /// <summary>
        /// Runs on a worker thread. The count is written inside the closure and read only after the
        /// await, so the caller sees the number of cached items. For example, 12 cached templates
        /// give 12 view models in name order and a return value of 12.
        /// </summary>
        private async Task<int> LoadTemplatesAsync()
        {
            int count = 0;
            await Task.Run(() =>
                                        {
                                            var templates = _templatesCache.Items.ToList();
                                            count = templates.Count();
                                            UpdateStatusBar(3, Resources.TemplatesFetchingCaption, count.ToString());
                                            _templates.Clear();
                                            foreach (var template in templates.OrderBy(t => t.Name))
                                            {
                                                _templates.Add(new TemplateViewModel(template));
                                            }
                                        });
            return count;
        }

        /// <summary>
        /// Wraps a templates task with busy handling. SetIsBusy shows the busy state only if the
        /// task runs longer than the timer delay. Failures are published as a retryable exception
        /// event instead of being thrown to the caller.
        /// </summary>
        private async Task DoTask(Func<Task> task)
        {
            try
            {
                SetIsBusy();
                await task();
                // Runs only after the task succeeds, refreshing slot 1 with the configured server
                // address and port.
                UpdateStatusBar(1, Resources.ServerCaption, string.Format(Resources.ServerAddressFormat, _outputSettings.SvServerAddress, _outputSettings.SvServerPort));
                // An unlicensed client skips this warning, because InitialiseTemplatesAsync
                // empties the cache on purpose in that case.
                if (LicenseState.Current == LicenseStatus.Licensed && !_templatesCache.Items.Any())
                {
                    IsBusy = false;
                    Notifier.ShowError(null, Resources.NoTemplatesMessage);
                }
            } catch (Exception ex)
            {
                IsBusy = false;
                _eventAggregator.PublishOnCurrentThread(new GenericRetryableExceptionEvent(3, ex));
            } finally
            {
                // The finally block clears the busy state on every path, and the IsBusy setter
                // also stops any pending timer.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Rebuilds both question groups from the template's JSON. Old screens are disposed before
        /// being removed.
        /// </summary>
        private void LoadQuestions(JsonTemplate template)
        {
            try
            {
                // idx and tabsIdx carry on from global into template questions. With 2 global and
                // 3 template questions, indices run 0 to 4 and only the first global question gets
                // focus. With no global questions, the first template question gets focus.
                int idx = 0;
                int tabsIdx = 0;
                foreach (var c in GlobalQuestions)
                {
                    c.Dispose();
                }
                GlobalQuestions.Clear();
                if (template.GlobalQuestions != null)
                {
                    foreach (var q in template.GlobalQuestions)
                    {
                        GlobalQuestions.Add(GetQuestion(q, idx++ == 0, tabsIdx++));
                    }
                }
                foreach (var c in TemplateQuestions)
                {
                    c.Dispose();
                }
                TemplateQuestions.Clear();
                if (template.TemplateQuestions != null)
                {
                    foreach (var q in template.TemplateQuestions)
                    {
                        TemplateQuestions.Add(GetQuestion(q, idx++ == 0, tabsIdx++));
                    }
                }
            } finally
            {
                // Runs in finally so the Show/Can flags match the lists even if GetQuestion throws
                // for an unsupported question type.
                NotifyCan();
            }
        }

        /// <summary>
        /// Builds one connector-list question that stands for the file-system source, with its tab
        /// set to the Qualeto template's ConnectorSource. It adds to the list without clearing it,
        /// so ReloadConnectorMetadata clears FileSystemQuestions first.
        /// </summary>
        private void LoadFileSystemQuestions()
        {
            try
            {
                var question = new JsonQuestion();
                question.Tab = _selectedQualetoTemplate.ConnectorSource;
                question.PlQuestionType = JsonQuestion.QuestionType.ConnectorList;

                question.TemplateGuid = new Guid().ToString();

                question.Question = Resources.FileSystemQuestionCaption;
                question.Default = Resources.FileSystemQuestionCaption;
                this.FileSystemQuestions.Add(GetQuestion(question, false, 0));
            }
            finally
            {
                NotifyCan();
            }
        }

        /// <summary>
        /// Every derived flag, icon path and visibility property reads question lists or busy
        /// state. This method raises all of them together after any of those change.
        /// </summary>
        private void NotifyCan()
        {
            NotifyOfPropertyChange(() => ShowGlobalQuestions);
            NotifyOfPropertyChange(() => ShowTemplateQuestions);
            NotifyOfPropertyChange(() => ShowFileSystemQuestions);
            NotifyOfPropertyChange(() => ShowConnectorQuestions);
            NotifyOfPropertyChange(() => ShowDVFolderConnectorQuestions);
            NotifyOfPropertyChange(() => CanClearValues);
            NotifyOfPropertyChange(() => CanSendToServer);
            NotifyOfPropertyChange(() => CanDownloadTemplates);

            NotifyOfPropertyChange(() => ReloadTemplatesIconPath);
            NotifyOfPropertyChange(() => ClearIconPath);
            NotifyOfPropertyChange(() => SendToServerIconPath);
            NotifyOfPropertyChange(() => TemplateVisibility);
            NotifyOfPropertyChange(() => TemplateSelected);
        }

        /// <summary>
        /// Maps a question type to its view model. The two connector types read
        /// _selectedQualetoTemplate.ConnectorSource, so they need a selected Qualeto template. Any
        /// type not listed throws NotSupportedException.
        /// </summary>
        private QuestionViewModel GetQuestion(JsonQuestion jsonQuestion, bool focused, int index)
        {
            switch (jsonQuestion.PlQuestionType)
            {
                case JsonQuestion.QuestionType.Edit:
                    {
                        return new EditQuestionViewModel(_eventAggregator, jsonQuestion, focused, index);
                    }
                case JsonQuestion.QuestionType.List:
                    {
                        return new ListQuestionViewModel(_eventAggregator, jsonQuestion, focused, index, _webService);
                    }
                case JsonQuestion.QuestionType.EditList:
                    {
                        return new EditListQuestionViewModel(_eventAggregator, jsonQuestion, focused, index, _webService);
                    }
                // Browse and BrowseList share one view model.
                case JsonQuestion.QuestionType.Browse:
                case JsonQuestion.QuestionType.BrowseList:
                    {
                        return new BrowseQuestionViewModel(_eventAggregator, jsonQuestion, focused, index, _webService);
                    }
                case JsonQuestion.QuestionType.ConnectorList:
                case JsonQuestion.QuestionType.ConnectorTree:
                    {
                        return ConnectorQuestionViewModel.GetInstance(_eventAggregator, jsonQuestion, focused, index, _webService, _selectedQualetoTemplate.ConnectorSource);
                    }
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Clears answers by rebuilding the template's questions from JSON, which discards the
        /// answered screens. Connector questions are blanked in place instead, and only when the
        /// Qualeto template does not take its questions from a template. Errors are logged, not
        /// rethrown.
        /// </summary>
        public void ClearValues()
        {
            try
            {
                if (_selectedTemplate != null)
                {
                    LoadQuestions(_selectedTemplate.Template);
                }

                if (SelectedQualetoTemplate == null || SelectedQualetoTemplate.GetQuestionSourceType() == QuestionSourceType.Template)
                    return;
                foreach (var q in ConnectorQuestions)
                {
                    ((QuestionViewModel)q).Value = string.Empty;
                }
            } catch (Exception ex)
            {
                Logger.Error(ex.GetFullExceptionDetails());
            }
        }

        /// <summary>
        /// Restarts the delay on each call, so overlapping calls do not leave a stale timer
        /// running. The timer belongs to the calling thread's dispatcher.
        /// </summary>
        protected void SetIsBusy(int delay = 500)
        {
            _isBusyTimer?.Stop();
            _isBusyTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(delay), DispatcherPriority.Background, OnIsBusyTimerTick, Dispatcher.CurrentDispatcher);
            _isBusyTimer.Start();
        }

        /// <summary>
        /// A DispatcherTimer repeats, so this keeps reasserting true until IsBusy is set false,
        /// because that setter stops the timer.
        /// </summary>
        private void OnIsBusyTimerTick(object sender, EventArgs e)
        {
            IsBusy = true;
        }

        #endregion

        #region Properties
        /// <summary>
        /// The Qualeto templates of the settings, each naming where its questions come from.
        /// </summary>
        public ObservableCollection<QualetoTemplateBase> QualetoTemplates { get; set; }

        public BindableCollection<TemplateViewModel> Templates => _templates;

        public BindableCollection<IQuestionScreen> GlobalQuestions => _globalQuestions;

        public BindableCollection<IQuestionScreen> TemplateQuestions => _templateQuestions;

        public BindableCollection<IQuestionScreen> FileSystemQuestions => _fileSystemQuestions;

        public BindableCollection<IQuestionScreen> ConnectorQuestions => _connectorQuestions;

        public BindableCollection<IQuestionScreen> DVFolderConnectorQuestions => _dvFolderConnectorQuestions;

        private IQuestionScreen DvFolderQuestion { get => _dvFolderQuestion; set => _dvFolderQuestion = value; }

        /// <summary>
        /// Setting false stops the pending busy timer, so work shorter than the delay never shows a
        /// busy state. NotifyCan then updates CanDownloadTemplates and the reload icon.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (!value)
                {
                    _isBusyTimer?.Stop();
                }
                _isBusy = value;
                this.NotifyOfPropertyChange(() => this.IsBusy);
                NotifyCan();
            }
        }

        public bool UploadCompositionRadio
        {
            get { return _uploadCompositionRadio; }
            set
            {
                _uploadCompositionRadio = value;
                NotifyOfPropertyChange(() => UploadCompositionRadio);
            }
        }
        
        public bool UploadAllAndCompositionRadio
        {
            get { return _uploadAllAndCompositionRadio; }
            set
            {
                _uploadAllAndCompositionRadio = value;
                NotifyOfPropertyChange(() => UploadAllAndCompositionRadio);
            }
        }

        /// <summary>
        /// Changing the source drops template and global questions, the selected template and the
        /// folder question. Connector and file-system lists are rebuilt by ReloadConnectorMetadata,
        /// which also raises this property's change notification.
        /// </summary>
        public QualetoTemplateBase SelectedQualetoTemplate
        {
            get { return _selectedQualetoTemplate; }
            set 
            { 
                _selectedQualetoTemplate = value;
                _templateQuestions.Clear();
                _globalQuestions.Clear();
                SelectedTemplate = null;
                DvFolderQuestion = null;
            }
        }

        /// <summary>
        /// Turns connector questions into screens. Questions that have tabs, or are not drop-down
        /// lists, get a connector view model directly. A tab-less DropDownList is converted to a
        /// ConnectorList JSON question and goes through GetQuestion, which needs a selected Qualeto
        /// template.
        /// </summary>
        private void LoadConnectorQuestions(List<ConnectorQuestion> questions)
        {
            _connectorQuestions?.Clear();
            foreach (var q in questions)
            {
                if (q.Tabs.Count > 0)
                {
                    _connectorQuestions?.Add(ConnectorQuestionViewModel.GetInstance(_eventAggregator, q, false, 0));
                }
                else if (q.Type == QuestionType.DropDownList)
                {
                    var jsonQuestion = new JsonQuestion();
                    jsonQuestion.Tab = q.Name;
                    jsonQuestion.PlQuestionType = JsonQuestion.QuestionType.ConnectorList;
                    jsonQuestion.TemplateGuid = new Guid().ToString();
                    jsonQuestion.Question = q.Label;
                    jsonQuestion.Default = q.Label;
                    jsonQuestion.SearchPrompt = q.Prompt;
                    jsonQuestion.ConnectorSearchFrom = q.ValueFrom;
                    jsonQuestion.ConnectorSearchTo = q.ValueTo;
                    jsonQuestion.ConnectorSearchType = q.Method.ToString();
                    jsonQuestion.ClearOnNew = q.ClearOnNew;
                    jsonQuestion.ClearOnSearch = q.ClearOnSearch;

                    _connectorQuestions?.Add(GetQuestion(jsonQuestion, false, 0));
                }
                else
                {
                    _connectorQuestions?.Add(ConnectorQuestionViewModel.GetInstance(_eventAggregator, q, false, 0));
                }
            }
        }

        /// <summary>
        /// Adds one leading connector question built from the connector's base URL, then questions
        /// from the metadata types, then the folder tree.
        /// </summary>
        private void LoadConnectorMetaData(IConnector connector, IConnectorsContainer connectorsContainer)
        {
            if (DvConnectorMetadataTypes != null)
            {
                _connectorQuestions?.Clear();
                _connectorQuestions?.Add(ConnectorQuestionViewModel.GetInstance(_eventAggregator, null, false, 0, connector.BaseUrl()));
                foreach (var dv in DvConnectorMetadataTypes)
                {
                    // A definition with constraints adds one entry per LIST constraint, each built
                    // from the same definition. Two LIST constraints add two entries, and
                    // constraints with no LIST type add none. A definition with no constraints
                    // adds one entry.
                    if (dv.Constraints.Count > 0)
                    {
                        foreach (var c in dv.Constraints.Where(item => item.Type == "LIST"))
                        {
                            _connectorQuestions?.Add(ConnectorQuestionViewModel.GetInstance(_eventAggregator, dv,
                                false, 0, connector.BaseUrl()));
                        }
                    }
                    else
                    {
                        _connectorQuestions?.Add(ConnectorQuestionViewModel.GetInstance(_eventAggregator, dv,
                            false, 0, connector.BaseUrl()));
                    }
                }
            }

            LoadConnectorFolderTree(connector, connectorsContainer);
        }

        /// <summary>
        /// Replaces the folder list with a single tree question over DvConnectorFolders, and keeps
        /// that question in DvFolderQuestion.
        /// </summary>
        public void LoadConnectorFolderTree(IConnector connector, IConnectorsContainer connectorsContainer)
        {
            DVFolderConnectorQuestions.Clear();
            DvFolderQuestion = ConnectorQuestionViewModel.GetInstance(_eventAggregator, DvConnectorFolders, false, 0, connector, connectorsContainer);
            DVFolderConnectorQuestions?.Add(DvFolderQuestion);
        }

        /// <summary>
        /// Forces the composed-document upload option and ticks the matching radio button.
        /// </summary>
        public void Handle(CheckUploadCompositionEvent message)
        {
            UploadCompositionRadio = true;
            _uploadOption = global::ZallaLor.Client.Settings.Enums.UploadOption.ComposedDocument;
        }

        /// <summary>
        /// Only answers in global and template questions count; connector answers do not enable
        /// Clear. The non-short-circuit | evaluates both Any calls.
        /// </summary>
        public bool CanClearValues => _selectedTemplate?.Template != null && (GlobalQuestions.Any(q => !string.IsNullOrWhiteSpace(q.Value)) | TemplateQuestions.Any(q => !string.IsNullOrWhiteSpace(q.Value)));

        /// <summary>
        /// Keys each non-blank answer by its ResolvedValue. On duplicate keys the first answer
        /// wins. Two questions resolving to X with values a and b give {X: a}.
        /// </summary>
        private static Dictionary<String, String> GetQuestions(IEnumerable<IQuestionScreen> questions)
        {
            var dv = questions.ToList().Where(q => !string.IsNullOrWhiteSpace(q.Value)).ToList();
            var qstns = new Dictionary<string, string>();

            foreach (var item in dv)
            {

                if (!qstns.ContainsKey(item.ResolvedValue))
                {
                    qstns.Add(item.ResolvedValue, item.Value);
                }
            }

            return qstns;
        }

        /// <summary>
        /// Rebuilds the source-dependent question lists for the selected Qualeto template. Lists
        /// are cleared first, so an early return leaves them empty. Template sources, and sources
        /// without a ConnectorSource, load nothing here.
        /// </summary>
        private void ReloadConnectorMetadata(object obj = null)
        {
            _connectorQuestions?.Clear();
            _dvFolderConnectorQuestions?.Clear();
            DvFolderQuestion = null;
            _fileSystemQuestions.Clear();
            if (_selectedQualetoTemplate is null || _selectedQualetoTemplate.GetQuestionSourceType() == QuestionSourceType.Template || _selectedQualetoTemplate.ConnectorSource is null) return;
            // A FileSystem source is not Integrated, so after this block the check below returns.
            if (_selectedQualetoTemplate.GetQuestionSourceType() == QuestionSourceType.FileSystem)
            {
                LoadFileSystemQuestions();
                SetCanSendToServer();
                NotifyOfPropertyChange(() => SelectedQualetoTemplate);
                NotifyCan();
            }

            if (_selectedQualetoTemplate.GetQuestionSourceType() != QuestionSourceType.Integrated) return;
            var connectors = _outputSettings?.Connectors?.Connectors;
            var connectorsContainer = _outputSettings?.ConnectorsContainer;
            // Picks the first configured connector whose base URL contains the source text. With
            // none, connector stays null and the call below fails inside the try.
            var connector = connectors?.FirstOrDefault(x=>x.BaseUrl().Contains(_selectedQualetoTemplate.ConnectorSource));
            if (connector != null && connector.BaseUrl().Contains("renmenex"))
            {
                // RenmeNex loading runs on a worker thread and the method returns at once.
                // IsReloadLoading publishes its event on that worker thread, because it uses
                // PublishOnCurrentThread.
                Task.Run(() =>
                {
                    try
                    {
                        IsReloadLoading = true;
                        var settings = connector.GetConnectorSettingsXElement();
                        // The destination folder and folder source are read from the connector's
                        // settings XML by element name, and are null if an element is missing.
                        var selectedFolder = settings.Elements().FirstOrDefault(x => x.Name == "destinationfolderpath")?.GetElementValue();
                        var selectedFolderSource = settings.Elements().FirstOrDefault(x => x.Name == "foldersource")?.GetElementValue();
                            // The folder fetch is awaited synchronously on this worker thread. A
                            // result of another collection type fails the cast, and that failure
                            // is logged by the catch below.
                            DvConnectorFolders = (ThreadSafeObservableCollection<UserFolder>)Task.Run(async () =>
                            {
                                return await connectorsContainer.GetFolders(connector, selectedFolder, selectedFolderSource);
                            }).GetAwaiter().GetResult();
                        this.DvConnectorMetadataTypes = (ObservableCollection<PropertyDefinition>)connectorsContainer.GetTypes(connector);
                        LoadConnectorMetaData(connector, connectorsContainer);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.GetFullExceptionDetails());
                    }
                    finally
                    {
                        // Runs after success or failure, so the reload indicator always clears and
                        // the send state reflects whatever lists were loaded.
                        IsReloadLoading = false;
                        SetCanSendToServer();
                        NotifyOfPropertyChange(() => SelectedQualetoTemplate);
                        NotifyCan();
                    }
                });
                return;
            }

            try
            {
                // Non-RenmeNex connectors return plain connector questions; an invalid cast or
                // lookup failure is logged and shown to the user, and the send state is still
                // refreshed.
                var connectorQuestions = (List<ConnectorQuestion>) connectorsContainer.GetTypes(connector);
                LoadConnectorQuestions(connectorQuestions);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.GetFullExceptionDetails());
                Notifier.ShowError(null, ex.GetFullExceptionDetails());
            }
            SetCanSendToServer();
            NotifyOfPropertyChange(() => SelectedQualetoTemplate);
            NotifyCan();
        }

        public ICommand UploadOptionCommand => _uploadOptionCommandBinding;

        /// <summary>
        /// The command parameter's text is parsed as an integer and cast to the enum; for example,
        /// "1" selects enum value 1. Non-numeric text throws FormatException.
        /// </summary>
        public void UploadOption(object obj) 
        {
            _uploadOption = (UploadOption)int.Parse(obj.ToString());
        }


        /// <summary>
        /// Each question group becomes its own answer dictionary. The first file-system question's
        /// value, or an empty string, describes the file-system target.
        /// </summary>
        public void SendToServer()
        {
            _eventAggregator.PublishOnCurrentThread(new SendToServerEvent(GetQuestions(_globalQuestions),
                                                                          GetQuestions(_templateQuestions),
                                                                          GetQuestions(_fileSystemQuestions),
                                                                          GetQuestions(_connectorQuestions),
                                                                          GetQuestions(_dvFolderConnectorQuestions),
                                                                          _uploadOption,
                                                                          new FileSystemInfo(_fileSystemQuestions.FirstOrDefault()?.Value ?? "")
                                                                          ) { TriggerUploadAfterSettings = true });
        }

        /// <summary>
        /// The send command's CanExecute reads this through DoCanSendToServerCheck.
        /// SetCanSendToServer is the method that recomputes it.
        /// </summary>
        public bool CanSendToServer
        {
            get { return _canSendToServer; }
            set
            {
                _canSendToServer = value;
                if (this.CanSendToServer != value)
                {
                    SetCanSendToServer();
                }
                NotifyOfPropertyChange(() => CanSendToServer);
            }
        }

        /// <summary>
        /// True only for sources whose questions come from a template, so the template picker is
        /// shown just for them.
        /// </summary>
        public bool TemplateVisibility => SelectedQualetoTemplate != null && SelectedQualetoTemplate.GetQuestionSourceType() == QuestionSourceType.Template;

        /// <summary>
        /// While busy, the download button shows a cancel icon.
        /// </summary>
        public String ReloadTemplatesIconPath => IsBusy ? "../Images/CancelTemplatesDownload_32.png" : "../Images/DownloadTemplates_32.png";

        public String ClearIconPath => !CanClearValues ? "../Images/ClearValues_32_dim.png" : "../Images/ClearValues_32.png";

        public String SendToServerIconPath => !CanSendToServer ? "../Images/SendToServer_dim.png" : "../Images/SendToServer.png";

        public bool CanDownloadTemplates => IsBusy == false;

        public String SelectedTemplateGuid => SelectedTemplate?.TemplateGuid;

        /// <summary>
        /// Questions are rebuilt only when a different, non-null template is set. Setting null
        /// keeps the current lists, and SelectTemplate clears them itself.
        /// </summary>
        public TemplateViewModel SelectedTemplate 
        { 
            get { return _selectedTemplate; }
            set
            {
                var changed = _selectedTemplate != value;
                _selectedTemplate = value;
                if (_selectedTemplate != null && changed)
                {
                    LoadQuestions(_selectedTemplate.Template);
                }
                SetCanSendToServer();
                NotifyOfPropertyChange(() => SelectedTemplate);
                NotifyOfPropertyChange(() => ShowGlobalQuestions);
                NotifyOfPropertyChange(() => ShowTemplateQuestions);
                NotifyOfPropertyChange(() => TemplateSelected);
            }
        }
        
        /// <summary>
        /// Publishes the reload state so other screens can show it, and refreshes the caption bound
        /// to it.
        /// </summary>
        public bool IsReloadLoading
        {
            get { return _isReloadLoading; }
            set
            {
                _isReloadLoading = value;
                NotifyOfPropertyChange(() => BusyReloadCaption);
                _eventAggregator.PublishOnCurrentThread(new IsReloadBusyEvent(value));
            }
        }

        #endregion


        #region IHandle<ToolbarButtonEvent> Members

        /// <summary>
        /// Only ClearAnswers is handled; other toolbar buttons are ignored here.
        /// </summary>
        public void Handle(ToolbarButtonEvent message)
        {
            switch (message.PressedButton)
            {
                case ToolbarButtonEvent.Button.ClearAnswers:
                    ClearValues();
                    break;
            }
        }
        
        /// <summary>
        /// Update and repository events only change submit prerequisites, so both handlers just
        /// recompute the send state.
        /// </summary>
        public void Handle(UpdateRequiredEvent message)
        {
            SetCanSendToServer();
        }

        public void Handle(FileRepositoryFileEvent message)
        {
            SetCanSendToServer();
        }

        /// <summary>
        /// Sending needs the file repository plus the template, global and connector questions to
        /// be submittable; file-system and folder questions are not checked. It also needs a
        /// Qualeto template. A Template source additionally needs a selected template, while a
        /// FileSystem source with no template and all checks passing gives true.
        /// </summary>
        private void SetCanSendToServer()
        {
            //Are all question set?
            var templateOk   = _templateQuestions.ToArray().CanSubmit();
            var globalOk     = _globalQuestions.ToArray().CanSubmit();
            var connectorOk  = _connectorQuestions.ToArray().CanSubmit();
            
            CanSendToServer   = _fileRepository.CanSubmit() && templateOk && globalOk && connectorOk;
            if (CanSendToServer)
            {
                if (SelectedQualetoTemplate is null)
                {
                    CanSendToServer = false;
                    NotifyCan();
                    return;
                }

                CanSendToServer = SelectedQualetoTemplate.GetQuestionSourceType() != QuestionSourceType.Template || SelectedTemplate != null;
            }
            NotifyCan();
        }
       
        #endregion

        /// <summary>
        /// Lets other screens drive the busy state, which also disables downloading through
        /// CanDownloadTemplates.
        /// </summary>
        public void Handle(IsBusyEvent message)
        {
            IsBusy = message.IsBusy;
        }

        /// <summary>
        /// Stores the selected template's GUID for auto-selection on the next start. Any exception
        /// from saving or persisting is caught and ignored.
        /// </summary>
        public void Handle(WindowClosedEvent message)
        {
            if (string.IsNullOrWhiteSpace(SelectedTemplateGuid)) return;
            try
            {
                _outputSettings.LastTemplateGuid = SelectedTemplateGuid;
                _outputSettings.Save();
                this._outputSettingsPersistence?.Persist(_outputSettings);
            }
            catch
            { 

            }
        }

        public ICommand SelectFolderCommand => _selectFolderCommand;

        public ICommand DownloadTemplatesCommand => _downloadTemplatesCommand;

        public ICommand ClearAnswersCommand => _clearAnswersCommand;

        public ICommand SendToServerCommand => _sendToServerCommand;

        public ICommand ReloadConnectorMetadataCommand => _reloadTemplatesCommand;


        public bool ShowGlobalQuestions => GlobalQuestions.Any();

        public bool ShowTemplateQuestions => TemplateQuestions.Any();

        public bool ShowFileSystemQuestions => FileSystemQuestions.Any();

        public bool ShowConnectorQuestions => ConnectorQuestions.Any();

        public bool ShowDVFolderConnectorQuestions => DVFolderConnectorQuestions.Any();

        /// <summary>
        /// Connector-driven sources count as selected once connector or folder questions exist,
        /// even with no template.
        /// </summary>
        public bool TemplateSelected => SelectedTemplate != null || ConnectorQuestions.Any() || DVFolderConnectorQuestions.Any();

        public string RefreshTooltip => Resources.ReloadQuestionsForTemplateFiltering;

        public string ClearTooltip => Resources.ClearValuesTooltip;

        public string SendToServerCaption => Resources.SendToServerCaption;

        public string SendToServerTooltip => Resources.SendToServerTooltip;

        public string ReadyToUploadCaption => Resources.ReadyToUploadCaption;

        public string ReloadTemplatesCaption => Resources.ReloadTemplatesCaption;

        public string ClearAnswersCaption => Resources.ClearAnswersCaption;

        public string UploadCaption => Resources.UploadCaption;

        public string TemplateCaption => Resources.TemplateCaption;

        public string UploadComposedDocumentsCaption => Resources.UploadComposedDocumentsCaption;

        public string UploadAllDocumentsCaption => Resources.UploadAllDocumentsCaption;

        public string UploadSelectedDocumentsCaption => Resources.UploadSelectedDocumentsCaption;

        public string UploadDocumentsAndComposedCaption => Resources.UploadDocumentsAndComposedCaption;

        public string GlobalQuestionsCaption => Resources.GlobalQuestionsCaption;

        public string TemplateQuestionsCaption => Resources.TemplateQuestionsCaption;

        public string ConnectorQuestionsCaption => Resources.ConnectorQuestionsCaption;

        public string SelectTemplateCaption => Resources.SelectTemplateCaption;
        public string ExecuteTemplateCaption => Resources.ExecuteTemplateCaption;

        public string ReloadCaption => Resources.ReloadCaption;

        public string BusyReloadCaption => Resources.BusyReloadCaption;
    }
}
