using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Views;
using ZallaLor.SystemTypes;
using ZallaLor.Ui.Common;
using ZallaLor.Ui.Common.Types;
using Telerik.Windows.Controls;
using DragDropEffects = Telerik.Windows.DragDrop.DragDropEffects;
using ZallaLor.WebService.Json.Dto;
using NLog;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// Lists the documents to upload and uploads them one at a time. Each finished upload raises
    /// UploadFinishedEvent, which starts the next Queued document until none remain.
    /// </summary>
    public class UploadDocumentsViewModel : Screen, ZallaLor.Client.UserControls.Interfaces.IUploadDocumentsScreen, IHandle<ZallaLor.Client.UserControls.Events.ComposingFinished>, IHandle<UploadFinishedEvent>, IHandle<WindowClosedEvent>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IWebService _webService;
        private QualetoTemplateBase _qualetoTemplate;
        private IOutputSettings _outputSettings;
        private DocumentManager _documentManager;
        private List<Document> _documents;
        private bool _IsOnlyDoc;
        private bool IsCompositionFailed;
        private Guid _token;
        private bool _cancelled;

        public UploadDocumentsViewModel()
        {
            _documentViewModels = new BindableCollection<UploadDocumentViewModel>();
        }

        public UploadDocumentsViewModel(IEventAggregator eventAggregator, IWebService webService, Guid token = default)
        {
            _eventAggregator = eventAggregator;
            // Subscribes so this screen receives the ComposingFinished, UploadFinishedEvent and
            // WindowClosedEvent messages.
            _eventAggregator.Subscribe(this);
            _webService = webService;
            _token = token;
            _documentViewModels = new BindableCollection<UploadDocumentViewModel>();
        }

        public void AddDocument(Document document, JsonMetadataUploadRequest metadata)
        {
            // Skips a document when an existing name starts with its path, ignoring
            // case. For example, an existing "Scan-1.pdf" blocks a new "scan", not only an exact
            // "Scan".
            if (_documentViewModels.All(d => d.FullName.IndexOf(document.Path, StringComparison.OrdinalIgnoreCase) != 0))
            {
                _documentViewModels.Add(new UploadDocumentViewModel(document, metadata, _webService, _eventAggregator));
            }
        }

        public void Clear()
        {
            _documentViewModels.Clear();
        }

        /// <summary>
        /// Gets called when the window loads. Set window properties.
        /// </summary>
        /// <param name="view"></param>
        protected override void OnViewLoaded(object view)
        {
            // The view is expected to be a ContentControl; the taskbar setting is applied only
            // when it sits inside a Window.
            var window = (view as ContentControl).ParentOfType<Window>();
            if (window != null)
            {
                window.ShowInTaskbar = true;
            }
            DisplayName = Properties.Resources.UploadStatus;
        }

        /// <summary>
        /// Updates the upload status shown in the status bar.
        /// </summary>
        /// <param name="index">status index</param>
        /// <param name="caption">status</param>
        /// <param name="value">status value</param>
        private void UpdateStatusBar(int index, string caption, string value)
        {
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent(index, caption, value));
        }

        public override void CanClose(Action<bool> callback)
        {
            // Closes without asking only when every document has ended as Failed or Success. An
            // empty list passes, because All is true on no elements.
            if (_documentViewModels.All(d => d.ProgressState == ProgressState.Failed || d.ProgressState == ProgressState.UploadSuccessful))
            {
                callback(true);
                return;
            }

            SafeExecuter.ShowQuestion(null, Properties.Resources.ConfirmCancelUpload, () =>
            {
                _cancelled = true;
                // Only Queued documents become Canceled. A Processing upload goes on, and _cancelled
                // stops the chain from starting another one after it.
                foreach (var doc in _documentViewModels.Where(d => d.ProgressState == ProgressState.Queued))
                {
                    doc.ProgressState = ProgressState.Canceled;
                }
                callback(true);
            }, () =>
            {
                callback(false);
            }, SafeExecuter.QuestionOptions, Properties.Resources.Yes, Properties.Resources.No);
        }

        public void Handle(WindowClosedEvent message)
        {
            var _canClose = false;

            // _canClose is read as soon as CanClose returns. Only a callback that has already run
            // by then can allow closing; otherwise the close is refused.
            CanClose(b => _canClose = b);
            if (_canClose)
            {
                message.SetCanClose(true);
                TryClose(true);
                TryClose();
            }
            else
            {
                message.SetCanClose(false, Properties.Resources.DocumentsAreBeingUploaded);
            }
        }

        /// <summary>
        /// Each completed upload comes back here to start the next one. Without a document manager
        /// (a foreground upload) the foreground path runs; otherwise the background path runs again
        /// with the arguments stored by the last StartUploadAsync call.
        /// </summary>
        public async void Handle(UploadFinishedEvent message)
        {
            if (message.DocumentManager == null)
            {
                await StartUploadAsync();
            }
            else
            {
                if (_documents != null)
                {
                    foreach (var doc in _documents)
                    {
                        // Copies Index from the first manager document with the same
                        // FileName. Documents without a match keep their own Index.
                        if (_documentManager.Documents.FirstOrDefault(o => o.FileName == doc.FileName) != null)
                        {
                            doc.Index = _documentManager.Documents.FirstOrDefault(o => o.FileName == doc.FileName).Index;
                        }
                    }
                }

                // Once set, the composition failure stays true for the rest of this screen's
                // uploads.
                IsCompositionFailed = IsCompositionFailed || message.IsCompositionFailed;

                await StartUploadAsync(_qualetoTemplate, _outputSettings, _documentManager, _documents, _IsOnlyDoc);
            }

        }

        public async void Handle(ZallaLor.Client.UserControls.Events.ComposingFinished message)
        {
            await StartUploadAsync();
        }

        public void UploadFinished()
        {
            // Returns while anything is still Processing or Queued, so the overall status is written
            // only once, by the last upload.
            if (_documentViewModels.Any(d => d.ProgressState == ProgressState.Processing) || _documentViewModels.Any(d => d.ProgressState == ProgressState.Queued))
            {
                return;
            }

            try
            {
                // Shows Failed only when every document failed; a single success gives Completed.
                // An empty list also takes the Failed branch.
                if (_documentViewModels.All(d => d.ProgressState == ProgressState.Failed))
                {
                    UpdateStatusBar(5, Properties.Resources.UploadStatus, Properties.Resources.UploadFailed);
                    return;
                }
                UpdateStatusBar(5, Properties.Resources.UploadStatus, Properties.Resources.UploadCompleted);
            }
            catch (Exception)
            { }

        }

        /// <summary>Marks when this upload screen began.</summary>
        public string TimeStamp { get; } = DateTime.Now.ToString("yyyyMMddHHmmss");

        /// <summary>The names the composed files are sent under.</summary>
        public List<string> FileNames { get; set; }

        private System.Windows.Visibility _authinticationVisibility;

        /// <summary>Whether the screen shows its sign-in area.</summary>
        public System.Windows.Visibility AuthinticationVisibility
        {
            get { return _authinticationVisibility; }
            set
            {
                _authinticationVisibility = value;
                NotifyOfPropertyChange(() => AuthinticationVisibility);
            }
        }

        /// <summary>Sends the composition saved as fileNames: each file is listed and uploaded with the metadata.</summary>
        public Task UploadAsync(SendToServerEvent message, IEnumerable<CompositionThumbnailViewModel> compositionThumbnails, List<string> fileNames, JsonMetadataUploadRequest metadata)
        {
            foreach (var fileName in fileNames)
                AddDocument(new Document(fileName, _eventAggregator, 1), metadata);
            return StartUploadAsync();
        }

        /// <summary>Made ready for the upload the event asks: emptied, and given the files it names.</summary>
        public Task Handle(SendToServerEvent message)
        {
            Clear();
            FileNames = message.FileNames ?? FileNames;
            return Task.CompletedTask;
        }

        public void LoadDocuments(string[] paths)
        {
            foreach (var path in paths)
                AddDocument(new Document(path, _eventAggregator, 1), new JsonMetadataUploadRequest());
        }

        /// <summary>Sends the documents with the metadata.</summary>
        public Task UploadAsync(SendToServerEvent message, IEnumerable<Document> documents, IList<string> fileNames, JsonMetadataUploadRequest metadata)
        {
            foreach (var document in documents)
                AddDocument(document, metadata);
            return StartUploadAsync();
        }

        private TaskCompletionSource<bool> _closed = new TaskCompletionSource<bool>();

        public Task WaitForCloseAsync()
        {
            return IsActive ? _closed.Task : Task.CompletedTask;
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            if (!close)
                return;
            _closed.TrySetResult(true);
            _closed = new TaskCompletionSource<bool>();
        }

        public async Task StartUploadAsync()
        {
            // Clears a cancel left over from an earlier close request, so a new run starts its
            // chain again.
            _cancelled = false;
            await DoStartUploadAsync();
        }

        public async Task StartUploadAsync(QualetoTemplateBase qualetoTemplate, IOutputSettings outputSettings, DocumentManager documentManager,
            List<Document> documents, bool isOnlyDoc = true)
        {
            _qualetoTemplate = qualetoTemplate;
            _outputSettings = outputSettings;
            _documentManager = documentManager;
            _documents = documents;
            _IsOnlyDoc = isOnlyDoc;
            // Stores the arguments so the exception path of Handle(UploadFinishedEvent) can
            // restart the background chain with them.
            _cancelled = false;

            await DoStartUploadInBackgroundAsync(qualetoTemplate, outputSettings, documentManager);
        }

        private async Task DoStartUploadAsync()
        {
            // Documents that are not IsValid are never picked, whatever their state.
            var next = _documentViewModels.FirstOrDefault(d => d.IsValid && d.ProgressState == ProgressState.Queued);
            if (next == null)
            {
                UploadFinished();
                return;
            }
            // Cancellation is checked only after a Queued document is found. When none remain,
            // the finished status is shown instead of Cancelled.
            if (_cancelled)
            {
                UpdateStatusBar(5, Properties.Resources.UploadStatus, Properties.Resources.UploadCancelled);
                return;
            }
            await next.StartUpload();
        }

        private async Task DoStartUploadInBackgroundAsync(QualetoTemplateBase qualetoTemplate, IOutputSettings outputSettings, DocumentManager documentManager)
        {
            var next = _documentViewModels.FirstOrDefault(d => d.IsValid && d.ProgressState == ProgressState.Queued);
            if (next == null)
            {
                UploadFinished();
                // An empty upload list is reported as a failed composition.
                if (_documentViewModels.Count == 0 && !IsCompositionFailed)
                {
                    IsCompositionFailed = true;
                }

                // Published every time the background chain runs out of Queued documents. It
                // carries the stored document list and the accumulated failure flag.
                await _eventAggregator.PublishOnUIThreadAsync(new UploadInBackgroundFinishedEvent(_documents, (EventAggregator)_eventAggregator, _IsOnlyDoc, IsCompositionFailed, _token));
                return;
            }
            if (_cancelled)
            {
                UpdateStatusBar(5, Properties.Resources.UploadStatus, Properties.Resources.UploadCancelled);
                return;
            }
            await next.StartUploadInBackground(qualetoTemplate, outputSettings, documentManager);
        }

        public void AddDocument(Document document, FileSystemInfo fileSystemInfo)
        {
            if (_documentViewModels.All(d => d.FullName.IndexOf(document.Path, StringComparison.OrdinalIgnoreCase) != 0))
            {
                _documentViewModels.Add(new UploadDocumentViewModel(document, fileSystemInfo, _eventAggregator));
            }
        }

        public void AddDocument(Document document, Dictionary<string, string> connectorMetadata, string folder)
        {
            if (_documentViewModels.All(d => d.FullName.IndexOf(document.Path, StringComparison.OrdinalIgnoreCase) != 0))
            {
                _documentViewModels.Add(new UploadDocumentViewModel(document, connectorMetadata, folder, _eventAggregator));
            }
        }

        public void RemoveDocument(string filename)
        {
            // Removes only the first matching document. When nothing matches, the list is left
            // unchanged.
            var document = _documentViewModels.FirstOrDefault(d => d.FullName.Equals(filename, StringComparison.OrdinalIgnoreCase));
            _documentViewModels.Remove(document);
        }

        public BindableCollection<UploadDocumentViewModel> Documents => _documentViewModels;

        private readonly BindableCollection<UploadDocumentViewModel> _documentViewModels;

        public System.Windows.Controls.Image Icon
        {
            get
            {
                try
                {
                    var source = new BitmapImage(new Uri("V_icon-x15.png", UriKind.Absolute));
                    var image = new System.Windows.Controls.Image();
                    image.Source = source;
                    return image;
                }
                catch
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Names every document after the first document's "TimeStamp" metadata. With indexing and
        /// timestamp T, three documents become "T", "T-1" and "T-2". Without indexing, all three
        /// are named "T".
        /// </summary>
        public void GenerateFileNames()
        {
            var indexing = false;

            // Metadata is read from the first document only. Without it there is no timestamp to
            // use.
            if (_documentViewModels.Count == 0 || _documentViewModels[0].ConnectorMetadata == null)
            {
                return;
            }

            if (!_documentViewModels[0].ConnectorMetadata.ContainsKey("TimeStamp"))
            {
                return;   //Wenn der Timestamp nicht vorhanden ist, brauchen wir hier nic zu machen
            }

            if (_documentViewModels.Count > 1)
            {
                // Indexing is offered only for more than one document. The Yes callback has to run
                // before the check below for indexing to take effect.
                SafeExecuter.ShowQuestion(null, Properties.Resources.notReindexingDocuments, () => indexing = true, () => { },
                    SafeExecuter.QuestionOptions, Properties.Resources.Yes, Properties.Resources.No);
            }

            if (indexing)
            {
                for (int i = 0; i < _documentViewModels.Count; i++)
                {
                    if (i == 0)
                    {
                        _documentViewModels[i].ConnectorFileName = _documentViewModels[0].ConnectorMetadata["TimeStamp"];
                    }
                    else
                    {
                        _documentViewModels[i].ConnectorFileName = _documentViewModels[0].ConnectorMetadata["TimeStamp"] + "-" + i.ToString();
                    }
                }
            }
            else
            {
                foreach (var d in _documentViewModels)
                {
                    d.ConnectorFileName = _documentViewModels[0].ConnectorMetadata["TimeStamp"];
                }
            }
        }
    }
}
