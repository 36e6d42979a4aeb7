/*
 * Tracks the upload of one document as a Caliburn.Micro screen and exposes its progress, message,
 * icon and retry state for binding. Each constructor sets the destination data: web-service
 * metadata; a network folder with a credential and a file-exists rule; or connector metadata with
 * a folder. StartUpload, or StartUploadInBackground with the template and settings passed in,
 * picks the destination from the template and runs the transfer. Afterwards it updates the bound
 * properties, deletes a source file that lies under the temp folder, and publishes
 * UploadFinishedEvent from its finally block. Folder uploads go through Upload, then
 * DoSuffixesAndUpload, then UploadFile, where the file-exists rule is applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Qualeto.CSCommon;
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using NLog;
using FileSystemInfo = ZallaLor.Client.UserControls.Helpers.FileSystemInfo;
using ZallaLor.Client.UserControls.Properties;
using ZallaLor.Ui.Common.Types;
using ZallaLor.WebService.Json.Dto;
using Qualeto.Connectors;

namespace ZallaLor.Client.UserControls.ViewModels {
    public class UploadDocumentViewModel : Screen {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Indexed by the power of 1024 that OnProgress computes from the total size. Each entry
        /// begins with ": " because it is appended straight after the "current/total" figures.
        /// </summary>
        private static readonly string[] SizeSuffixes =
            {
                ": bytes", ": KB", ": MB", ": GB", ": TB"
            };
        private readonly IEventAggregator _eventAggregator;
        private readonly IWebService _webService;
        /// <summary>
        /// Set only by the web-service constructor and sent with every web-service upload.
        /// </summary>
        private readonly JsonMetadataUploadRequest _metadata;
        private readonly string _progressMessage;
        /// <summary>
        /// The web-service constructor fills this with a new copy of the template answers. The
        /// connector constructor keeps the caller's dictionary instance. The file-system
        /// constructor leaves it null.
        /// </summary>
        public readonly Dictionary<string, string> ConnectorMetadata;
        private readonly string _folderName;
        /// <summary>
        /// Null unless the file-system constructor ran. UploadFile then treats it like Abort.
        /// </summary>
        private readonly FileExistsAction? _fileExistsAction;
        private readonly NetworkCredential _fileSystemCredential;
        /// <summary>
        /// Passed as-is to UploadExternal. Nothing in this class assigns it, so it stays null
        /// unless a caller sets it before the upload.
        /// </summary>
        public string ConnectorFileName;

        private bool _canRetry;
        private bool _queued;
        private bool _uploadedSuccessfully;
        private string _message;
        private ProgressState _progressState;
        private ImageSource _documentIcon;
        private double _value;
        private double _maximum;
        private bool _isBusy;
        private readonly string _fileName;
        private readonly string _fullName;

        /// <summary>
        /// The empty constructor is used at design time.
        /// </summary>
        public UploadDocumentViewModel() {
            // _fullName stays null here, so IsValid is false and this placeholder entry is never
            // uploaded.
            _fileName = "FileName.txt";
            Message = "CenterAndBottom";
            Value = 0;
            Maximum = 10;
        }

        /// <summary>
        /// Only this constructor sets _webService, so only entries built here can upload through
        /// the web service and load an icon in OnViewLoaded.
        /// </summary>
        public UploadDocumentViewModel(Document document, JsonMetadataUploadRequest metadata, IWebService webService, IEventAggregator eventAggregator) {
            _webService = webService;
            _eventAggregator = eventAggregator;
            _metadata = metadata;
            // A connector step gets the same answers.
            ConnectorMetadata = new Dictionary<string, string>(metadata.TemplateQuestions);
            _progressMessage = Resources.UploadDocumentView_DoUpload_Processing___x0025___;
            _fullName = document.Path;
            _fileName = document.FileName;
            ProgressState = ProgressState.Queued;
            Message = Resources.UploadDocumentView_DoUpload_Queued;
            Queued = true;
        }

        /// <summary>
        /// Used for plain network-folder uploads. The credential is used only when Upload must
        /// create the folder.
        /// </summary>
        public UploadDocumentViewModel(Document document, FileSystemInfo fileSystemInfo, IEventAggregator eventAggregator) {
            _eventAggregator = eventAggregator;
            _folderName = fileSystemInfo.FolderPath;
            _fileSystemCredential = fileSystemInfo.Credential;
            _fileExistsAction = fileSystemInfo.FileExistsAction;
            _progressMessage = Resources.UploadDocumentView_DoUpload_Processing___x0025___;
            _fullName = document.Path;
            _fileName = document.FileName;
            ProgressState = ProgressState.Queued;
            Message = Resources.UploadDocumentView_DoUpload_Queued;
            Queued = true;
        }

        /// <summary>
        /// Used for connector uploads. The folder is passed on to UploadExternal and is also used
        /// by the folder path.
        /// </summary>
        public UploadDocumentViewModel(Document document, Dictionary<string, string> connectorMetdata, string folder, IEventAggregator eventAggregator) {
            _eventAggregator = eventAggregator;
            ConnectorMetadata = connectorMetdata;
            _folderName = folder;
            _progressMessage = Resources.UploadDocumentView_DoUpload_Processing___x0025___;
            _fullName = document.Path;
            _fileName = document.FileName;
            ProgressState = ProgressState.Queued;
            Message = Resources.UploadDocumentView_DoUpload_Queued;
            Queued = true;
        }

        /// <summary>
        /// This method is called automatically when the user control is loaded.
        /// </summary>
        /// <param name="view">UserControl that is loaded</param>
        protected override void OnViewLoaded(object view) {
            // Entries without a web service skip icon loading entirely.
            if (_webService == null) {
                return;
            }

            // Any exception from extracting or converting the icon is swallowed, so the entry just
            // shows no image.
            try {
                ShowIcon(FullName);
            } catch { }
        }

        public async Task StartUpload() {
            // A call made while an upload is running returns here. It is outside the try, so no
            // UploadFinishedEvent is published for it.
            if (ProgressState == ProgressState.Processing) {
                return;
            }

            IsBusy = true;
            try {
                try {
                    // All result flags are reset first, so a retry starts from a clean state
                    // before the destination is chosen.
                    Queued = false;
                    UploadedSuccessfully = false;
                    CanRetry = false;
                    ProgressState = ProgressState.Processing;
                    Message = _progressMessage;

                    var template = IoC.Get<IQualetoTemplatesSettings>().SelectedTemplate;
                    // With no current template the method marks the entry failed and returns early;
                    // the finally block still publishes UploadFinishedEvent.
                    if (string.IsNullOrEmpty(template?.TemplateName)) {
                        ProgressState = ProgressState.Failed;
                        CanRetry = true;
                        return;
                    }

                    // Three destinations, checked in this order: the web service when the template
                    // has it enabled, else the output connector whose name matches the
                    // template when its connectors are enabled, else the network folder.
                    if (template.SvServerEnabled) {
                        // OnProgress is invoked during the transfer and rewrites Message with byte
                        // counts. The final Message below replaces that text.
                        var response = await _webService.UploadAsync(FullName, _metadata, OnProgress);
                        if (response.InError) {
                            Message = response.ErrorMessage;
                            ProgressState = ProgressState.Failed;
                            CanRetry = true;
                        } else {
                            Message = Resources.Document_SuccessMsg;
                            ProgressState = ProgressState.UploadSuccessful;
                            UploadedSuccessfully = true;
                            if (FullName.Contains(Path.GetTempPath())) {
                                File.Delete(FullName);
                            }
                        }
                    } else if (template.QualetoConnectorsEnabled) {
                        var outputSettings = IoC.Get<IOutputSettings>();
                        var connectors = outputSettings.Connectors.Connectors;
                        var connectorsContainer = outputSettings.ConnectorsContainer;
                        // Only the first connector whose name equals the template name is used; if
                        // none matches, the entry is marked failed and can be retried.
                        foreach (var item in connectors) {
                            if (item.InstanceName != template.TemplateName) {
                                continue;
                            }

                            // UploadExternal runs on the thread pool so the UI thread keeps
                            // responding. Any exception it throws resurfaces at the await and is
                            // handled by the catch below.
                            await Task.Run(() => {
                                connectorsContainer.UploadExternal(connectors[connectors.IndexOf(item)], FullName, ConnectorMetadata, ConnectorFileName, _folderName);
                            });
                            Message = Resources.Document_SuccessMsg;
                            ProgressState = ProgressState.UploadSuccessful;
                            UploadedSuccessfully = true;
                            if (FullName.Contains(Path.GetTempPath())) {
                                File.Delete(FullName);
                            }
                            break ;
                        }

                        // If the state is still Processing here, no connector name matched the
                        // template.
                        if (ProgressState == ProgressState.Processing) {
                            ProgressState = ProgressState.Failed;
                            CanRetry = true;
                        }
                    } else {
                        await Task.Run(() => {
                            this.Upload(FullName);
                        });
                        Message = Resources.Document_SuccessMsg;
                        ProgressState = ProgressState.UploadSuccessful;
                        UploadedSuccessfully = true;
                        if (FullName.Contains(Path.GetTempPath())) {
                            File.Delete(FullName);
                        }
                    }

                    IsBusy = false;
                } catch (Exception ex) {
                    IsBusy = false;
                    ProgressState = ProgressState.Failed;
                    Message = ex.Message;
                    CanRetry = true;
                    Logger.Error(ex.Message);
                }
            } finally {
                // This also runs after the early return for a missing template, so listeners hear
                // about that failure too.
                await _eventAggregator.PublishOnUIThreadAsync(new UploadFinishedEvent(this, null, false));
                IsBusy = false;
            }
        }

        /// <summary>
        /// Does the same work as StartUpload, but the template and output settings come from the
        /// caller instead of IoC. It also records failures on the matching document in
        /// documentManager.
        /// </summary>
        public async Task StartUploadInBackground(QualetoTemplateBase qualetoTemplate, IOutputSettings outputSettings, DocumentManager documentManager) {
            if (ProgressState == ProgressState.Processing) {
                return;
            }

            // Becomes true only when a failure occurs and no matching document is found. It is
            // sent in UploadFinishedEvent.
            var documentMissing = false;
            IsBusy = true;
            try {
                try {
                    Queued = false;
                    UploadedSuccessfully = false;
                    CanRetry = false;
                    ProgressState = ProgressState.Processing;
                    Message = _progressMessage;

                    if (string.IsNullOrEmpty(qualetoTemplate?.TemplateName)) {
                        ProgressState = ProgressState.Failed;
                        CanRetry = true;
                        return;
                    }

                    if (qualetoTemplate.SvServerEnabled) {
                        var response = await _webService.UploadAsync(FullName, _metadata, OnProgress);
                        if (response.InError) {
                            Message = response.ErrorMessage;
                            ProgressState = ProgressState.Failed;
                            CanRetry = true;
                            // A document matches when its path starts with FullName, ignoring
                            // case. For example, C:\a.pdf matches both C:\a.pdf and C:\A.PDF.bak.
                            // SingleOrDefault throws when more than one matches, and that
                            // exception lands in the catch below.
                            var document = documentManager.Documents.SingleOrDefault(d => $"{d.Path}".IndexOf($"{this.FullName}", StringComparison.CurrentCultureIgnoreCase) == 0);
                            if (document != null) {
                                document.UploadState = ProgressState.Failed;
                            } else {
                                documentMissing = true;
                            }
                        } else {
                            Message = Resources.Document_SuccessMsg;
                            ProgressState = ProgressState.UploadSuccessful;
                            UploadedSuccessfully = true;
                            if (FullName.Contains(Path.GetTempPath())) {
                                File.Delete(FullName);
                            }
                        }
                    } else if (qualetoTemplate.QualetoConnectorsEnabled) {
                        var connectors = outputSettings.Connectors.Connectors;
                        var connectorsContainer = outputSettings.ConnectorsContainer;
                        // Follows the same first-matching-connector rule as StartUpload. If
                        // nothing matches, the document in documentManager is not marked and
                        // documentMissing stays false.
                        foreach (var item in connectors) {
                            if (item.InstanceName != qualetoTemplate.TemplateName) {
                                continue;
                            }

                            await Task.Run(() => {
                                connectorsContainer.UploadExternal(connectors[connectors.IndexOf(item)], FullName, ConnectorMetadata, ConnectorFileName, _folderName);
                            });
                            Message = Resources.Document_SuccessMsg;
                            ProgressState = ProgressState.UploadSuccessful;
                            UploadedSuccessfully = true;
                            if (FullName.Contains(Path.GetTempPath())) {
                                File.Delete(FullName);
                            }
                            break;
                        }

                        if (ProgressState == ProgressState.Processing) {
                            ProgressState = ProgressState.Failed;
                            CanRetry = true;
                        }
                    } else {
                        await Task.Run(() => {
                            this.Upload(FullName);
                        });
                        Message = Resources.Document_SuccessMsg;
                        ProgressState = ProgressState.UploadSuccessful;
                        UploadedSuccessfully = true;
                        if (FullName.Contains(Path.GetTempPath())) {
                            File.Delete(FullName);
                        }
                    }

                    IsBusy = false;
                } catch (Exception ex) {
                    IsBusy = false;
                    ProgressState = ProgressState.Failed;
                    // Unlike the web-service error branch, this also requires the document to
                    // still be in Processing, and it takes the first match instead of demanding a
                    // single one.
                    var document = documentManager.Documents.FirstOrDefault(d => $"{d.Path}".IndexOf($"{this.FullName}", StringComparison.CurrentCultureIgnoreCase) == 0 && d.UploadState == ProgressState.Processing);
                    if (document != null) {
                        document.UploadState = ProgressState.Failed;
                    } else {
                        documentMissing = true;
                    }

                    Message = ex.Message;
                    CanRetry = true;
                    Logger.Error(ex.Message);
                }
            } finally {
                // Published synchronously on the calling thread and not awaited, unlike
                // StartUpload, which marshals to the UI thread.
                _eventAggregator.PublishOnCurrentThread(new UploadFinishedEvent(this, documentManager, documentMissing));
                IsBusy = false;
            }
        }

        /// <summary>
        /// Creates the target folder with the stored credential when it is missing. It rewraps the
        /// two file-naming exception types in a plain Exception carrying a localized message. All
        /// other exceptions propagate unchanged.
        /// </summary>
        private void Upload(string documentName) {
            try {
                if (!DirectoryUtils.DirectoryExists(_folderName)) {
                    DirectoryUtils.CreateDirectory(_folderName, _fileSystemCredential);
                }

                DoSuffixesAndDoLockedUpload(documentName);
            } catch (UniqueSuffixSyntaxException e) {
                throw new Exception(Resources.UploadDocumentViewModel_Upload_, e);
            } catch (CreateUniqueFileStreamException e) {
                throw new Exception(Resources.UploadDenomDocuments_, e);
            }
        }

        /// <summary>
        /// Under .NET Framework this attribute lets the catch below see corrupted-state exceptions.
        /// They are rethrown, so they reach Upload's callers like any other exception.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void DoSuffixesAndDoLockedUpload(string documentName) {
            try {
                DoSuffixesAndUpload(documentName);
            } catch(Exception) {
                throw;
            }
        }

        /// <summary>
        /// Example: with FileName report.pdf and source C:\tmp\report.pdf, Doc is "report" and the
        /// string passed on is ".pdf". The builder returns the destination streams and the names it
        /// reports, which are passed on to UploadFile.
        /// </summary>
        private void DoSuffixesAndUpload(string documentName) {
            var namePair = new NamePair {
                Doc = Path.GetFileNameWithoutExtension(documentName)
            };
            var (streams, newFileNames) = UniqueFilenameBuilder.CreateDestinationFileStreams(_folderName, FileName.Replace(namePair.Doc, ""), namePair, _fileExistsAction);
            using (streams) {
                try {
                    using (var sourceStreams = StreamPair.CreateSourceFileStreamPair(new NamePair { Doc = documentName })) {
                        Upload(sourceStreams, streams, newFileNames);
                    }
                } catch {
                    // On any failure, Dispose(true) is called on the destination streams before
                    // the exception propagates. The using block's Dispose still runs afterwards.
                    streams.Dispose(true);
                    throw;
                }
            }
        }

        /// <summary>
        /// A null destination pair gives a null FileStream. A null name pair means no existing
        /// name, so UploadFile copies without the existence check.
        /// </summary>
        public void Upload(StreamPair sourceStreams, StreamPair destinationStreams, NamePair existingFileNames) {
            UploadFile(sourceStreams.Doc, (FileStream) destinationStreams?.Doc, existingFileNames?.Doc);
        }

        /// <summary>
        /// With OverWrite the source is copied without checking for an existing file. With
        /// Abort, or with no action set, an existing file name makes this
        /// throw instead of copying; any other value throws ArgumentOutOfRangeException.
        /// </summary>
        public void UploadFile(Stream sourceFileStream, FileStream destinationFileStream, string existingFilename) {
            if (_fileExistsAction.HasValue) {
                switch (_fileExistsAction.Value) {
                    case FileExistsAction.OverWrite:
                        sourceFileStream.CopyTo(destinationFileStream);
                        return;
                    case FileExistsAction.Abort:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Reached with Abort or with no action set. A non-null name from the builder stops the
            // copy with FileNotFoundException, whose message carries that name.
            if (existingFilename != null) {
                throw new FileNotFoundException(string.Concat(Resources.UploadDocumentViewModel_UploadFile_File_already_exist___, existingFilename));
            }

            sourceFileStream.CopyTo(destinationFileStream);
        }

        /// <summary>
        /// Re-runs StartUpload, which takes the template from IoC even if the first attempt came
        /// through StartUploadInBackground.
        /// </summary>
        public async void Retry() {
            await StartUpload();
        }

        /// <summary>
        /// Only announces the removal. The event carries FullName so subscribers can identify the
        /// entry.
        /// </summary>
        public async void Remove() {
            await _eventAggregator.PublishOnUIThreadAsync(new RemoveUploadEvent(FullName));
        }

        /// <summary>
        /// By Caliburn.Micro convention this guards the Retry action, so a view button bound to
        /// Retry is enabled only while this is true.
        /// </summary>
        public bool CanRetry {
            get => _canRetry;
            set {
                if (_canRetry == value) {
                    return;
                }

                _canRetry = value;
                NotifyOfPropertyChange(() => CanRetry);
            }
        }

        /// <summary>
        /// Set true at construction and false when an upload starts. The setter raises no change
        /// notification.
        /// </summary>
        public bool Queued {
            get => _queued;
            private set => _queued = value;
        }

        public bool UploadedSuccessfully {
            get => _uploadedSuccessfully;
            private set {
                if (_uploadedSuccessfully == value) {
                    return;
                }

                _uploadedSuccessfully = value;
                NotifyOfPropertyChange(() => UploadedSuccessfully);
            }
        }

        public string FileName => _fileName;

        /// <summary>
        /// Only entries made for a document (not the design-time one) are uploaded.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(_fullName);

        public string FullName => _fullName;

        /// <summary>
        /// Always notifies, even for the same text, because the same progress prefix is reassigned
        /// on every attempt.
        /// </summary>
        public string Message {
            get => _message;
            set {
                _message = value;
                NotifyOfPropertyChange(() => Message);
            }
        }

        /// <summary>
        /// Notifies on every set, including a repeated value.
        /// </summary>
        public ProgressState ProgressState {
            get => _progressState;
            set {
                _progressState = value;
                NotifyOfPropertyChange(() => ProgressState);
            }
        }

        public ImageSource DocumentImage {
            get => _documentIcon;
            set {
                if (Equals(_documentIcon, value)) {
                    return;
                }

                _documentIcon = value;
                NotifyOfPropertyChange(() => DocumentImage);
            }
        }

        public double Value {
            get => _value;
            set {
                _value = value;
                NotifyOfPropertyChange(() => Value);
            }
        }

        /// <summary>
        /// Changes smaller than 0.01 are ignored to avoid a notification on every progress tick.
        /// Value has no such filter.
        /// </summary>
        public double Maximum {
            get => _maximum;
            set {
                if (Math.Abs(_maximum - value) < 0.01d) {
                    return;
                }

                _maximum = value;
                NotifyOfPropertyChange(() => Maximum);
            }
        }

        public bool IsBusy {
            get => _isBusy;
            set {
                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        /// <summary>
        /// Dispatcher.Invoke runs the update synchronously on the UI thread and blocks the
        /// reporting thread until it finishes. Example: total 5,000,000 and current 2,500,000 give
        /// counter 2 and divisor 1,048,576. Current becomes 2.3 and total 4.7, both truncated
        /// rather than rounded, so the text is "2.3/4.7: MB". A total of 0 gives counter 0 and
        /// reports plain bytes.
        /// </summary>
        private void OnProgress(object sender, long total, long current) {
            Application.Current.Dispatcher.Invoke(() => {
                Value = current;
                Maximum = total;
                var counter = total > 0 ? (int) Math.Log(total, 1024) : 0;
                var v = Math.Pow(1024, counter);
                var c = (Math.Truncate(10 * (current / v)) / 10).ToString("N1");
                var m = (Math.Truncate(10 * (total / v)) / 10).ToString("N1");
                Message = _progressMessage + c + "/" + m + SizeSuffixes[counter];
            });
        }

        private void ShowIcon(string fileName) {
            // The icon is the one Windows associates with the file's type. A null result clears
            // DocumentImage.
            var icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName);

            // Int32Rect.Empty converts the whole icon, not a sub-rectangle.
            DocumentImage = icon != null ? Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions()) : null;
        }

        public string RetryTooltip => Resources.RetryTooltip;

        public string RemoveTooltip => Resources.Generic_Remove;
    }
}
