/*
 * Keeps a bindable list of documents in step with a file repository, so most adds and every
 * removal and Clear touch both. OpenDocumentAsync shows one cached multi-select file dialog, adds
 * each chosen file on a background thread while busy events are published, and remembers the
 * folder and filter for the next call. The dialog's filters come from the server's supported
 * formats when requested and reachable, otherwise from a fixed list. Temporary file names and the
 * last saved composition are tracked so that DeleteTmpData can clean them up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Reflection;
using Caliburn.Micro;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.ViewModels;
using ZallaLor.WebService.Json.Dto;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class DocumentManager
    {
        /// <summary>
        /// One-based filter index last chosen in the dialog; values below 1 are replaced by 1 when
        /// applied.
        /// </summary>
        private int _selectedFormat;
        private string _lastPath;
        /// <summary>
        /// Created on first use and reused for every later open, so Owner and the filter list are
        /// fixed at that first call.
        /// </summary>
        private RadOpenFileDialog _dialog;
        private System.Windows.Controls.UserControl _view;
        private readonly IWebService _webService;
        private readonly IFileRepository _fileRepository;
        private readonly IEventAggregator _eventAggregator;
        private readonly BindableCollection<Document> _documents;

        public DocumentManager(IWebService webService, IFileRepository fileRepository, IEventAggregator eventAggregator)
        {
            _webService = webService;
            _fileRepository = fileRepository;
            _eventAggregator = eventAggregator;
            _documents = new BindableCollection<Document>();
        }

        /// <summary>
        /// Shares the other manager's services and starts a new collection holding its current
        /// documents, so later adds or removals on either list leave the other alone. The dialog,
        /// last folder, filter choice, temp names and composition are not carried over, and
        /// TimeStamp and Id get fresh values.
        /// </summary>
        public DocumentManager(DocumentManager documentmanager)
        {
            _webService = documentmanager._webService;
            _fileRepository = documentmanager._fileRepository;
            _eventAggregator = documentmanager._eventAggregator;
            _documents = new BindableCollection<Document>();
            _documents.AddRange(documentmanager.Documents);
        }

        /// <summary>
        /// Must be set before the first OpenDocumentAsync call, since the owner is only read when
        /// the dialog is created.
        /// </summary>
        public void SetOwner(System.Windows.Controls.UserControl owner)
        {
            _view = owner;
        }

        /// <summary>
        /// Unlike RemoveDocument, the documents are not disposed here.
        /// </summary>
        public void Clear()
        {
            _fileRepository.Clear();
            _documents.Clear();
        }

        public async Task<List<Document>> OpenDocumentAsync(string initialDirectory, int thumbnailScale, bool serverEnabled = false)
        {
            // Seeds the folder the dialog opens in; after a successful pick it is replaced by the
            // folder of the last chosen file.
            _lastPath = initialDirectory;

            var dialog = await GetOpenFileDialog(serverEnabled);

            dialog.ShowDialog();

            // Null, not an empty list, signals that the user cancelled or chose nothing; no busy
            // event is raised in that case.
            if (dialog.DialogResult != true || !dialog.FileNames.Any())
                return null;

            var fileName = (string)null;
            var documents = new List<Document>();

            await _eventAggregator.PublishOnBackgroundThreadAsync(new SetShowBusyEvent(true, Properties.Resources.PleaseWait));
            // Files are added off the UI thread through the four-argument AddDocument with source
            // Open and marked for upload, so a file already listed returns its existing document
            // but is still passed to the repository again.
            await Task.Run(() =>
            {
                foreach (var file in dialog.FileNames)
                {
                    fileName = file;
                    var document = AddDocument(file, FileSource.Open, true, thumbnailScale);
                    documents.Add(document);
                }
                // fileName ends as the last file in selection order, so the next dialog opens in
                // that file's folder.
                _lastPath = Path.GetDirectoryName(fileName);
            });

            // Read after the dialog has closed, so the next call reopens with the same filter
            // selected.
            _selectedFormat = GetSelectedFilterIndex(dialog);

            await _eventAggregator.PublishOnBackgroundThreadAsync(new SetShowBusyEvent(false));

            return documents;
        }

        public Document AddDocument(string fileName, int thumbnailScale)
        {
            // Paths match ignoring case, so A.PDF finds a document stored as a.pdf, and the found
            // instance comes back unchanged with its original thumbnail scale.
            var document = _documents.SingleOrDefault(d => string.Compare(d.Path, fileName, StringComparison.InvariantCultureIgnoreCase) == 0);

            if (document != null)
                return document;

            document = new Document(fileName, _eventAggregator, thumbnailScale);

            // A document without an image store provider is handed back but never listed, so
            // callers may receive a document that Documents doesn't contain.
            if (document.ImageStoreProvider == null)
                return document;

            Documents.Add(document);
            return document;
        }

        public Document AddDocument(string fileName, FileSource fileSource, bool mustBeUploaded, int thumbnailScale)
        {
            var document = AddDocument(fileName, thumbnailScale);
            // Only camera files get their path stored as Photo.
            if (fileSource == FileSource.Camera)
                document.Photo = fileName;
            // Runs whether the document was new, already listed or left unlisted.
            _fileRepository.Add(fileName, fileSource, mustBeUploaded);
            return document;
        }

        public void RemoveDocument(Document document)
        {
            if (document == null) return;

            // Removed from the list and the repository before disposal, so neither keeps a
            // disposed document.
            _documents.Remove(document);
            _fileRepository.Remove(document.Path);
            document.Dispose();
        }

        public BindableCollection<Document> Documents
        {
            get { return _documents; }
        }

        /// <summary>Marks when this manager's session of documents and compositions began.</summary>
        public string TimeStamp { get; } = DateTime.Now.ToString("yyyyMMddHHmmss");

        /// <summary>
        /// A new identifier per instance, including copies made with the copy constructor.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>Whether documents taken in as they are (AddExistingDocument) are to be uploaded.</summary>
        public bool LoadExisting { get; set; }

        /// <summary>The composition pages last saved as one file.</summary>
        public List<CompositionThumbnailViewModel> OpenComposition { get; } = new List<CompositionThumbnailViewModel>();

        /// <summary>
        /// Names handed out by CreateTempFileName, kept until DeleteTmpData.
        /// </summary>
        private readonly List<string> _tempFiles = new List<string>();

        /// <summary>Whether there are documents a new scan can be appended to.</summary>
        public bool CanMerge => _documents.Count > 0;

        /// <summary>The pages no longer count as saved in the composition.</summary>
        public void ClearCurrentlyComposedState(IEnumerable<CompositionThumbnailViewModel> thumbnails)
        {
            // A null sequence is treated as empty; removal uses list equality, and pages not in
            // OpenComposition are skipped.
            foreach (var thumbnail in thumbnails ?? Enumerable.Empty<CompositionThumbnailViewModel>())
                OpenComposition.Remove(thumbnail);
        }

        /// <summary>
        /// Writes the composition's pages (document, page, kind, turn, mirror, caption) to Composition_[timeStamp].xml in
        /// the temporary folder, so the composition can be read back.
        /// </summary>
        public void SaveCompositionThumbnailsXml(IEnumerable<CompositionThumbnailViewModel> thumbnails, string timeStamp)
        {
            // Pages keep the sequence's order; a page without a document writes an empty Document
            // attribute and a null caption an empty Caption. The sequence itself must not be null.
            var pages = new System.Xml.Linq.XElement("Composition", new System.Xml.Linq.XAttribute("TimeStamp", timeStamp),
                thumbnails.Select(t => new System.Xml.Linq.XElement("Page",
                    new System.Xml.Linq.XAttribute("Document", t.Document?.Path ?? string.Empty),
                    new System.Xml.Linq.XAttribute("PageNumber", t.PageNumber),
                    new System.Xml.Linq.XAttribute("Type", t.CompositionType),
                    new System.Xml.Linq.XAttribute("Rotation", t.Rotation),
                    new System.Xml.Linq.XAttribute("FlipX", t.FlipX),
                    new System.Xml.Linq.XAttribute("Caption", t.Caption ?? string.Empty))));
            // A file with the same timestamp is overwritten; this file is not in _tempFiles, so
            // DeleteTmpData leaves it in place.
            pages.Save(Path.Combine(Path.GetTempPath(), "Composition_" + timeStamp + ".xml"));
        }

        /// <summary>A document already read (dragged from elsewhere) joins the list and the repository.</summary>
        public void AddExistingDocument(Document document)
        {
            // Contains compares the documents themselves rather than their paths, while the
            // repository entry is added on every call even when the document was already listed.
            if (!_documents.Contains(document))
                _documents.Add(document);
            _fileRepository.Add(document.Path, FileSource.Dropped, LoadExisting);
        }

        /// <summary>Deletes the document's file when this client made it (scanned, spooled, devised), as Clear does.</summary>
        public void TryDeleteNewDocuments(Document document)
        {
            // A path the repository doesn't know gives a null source and returns without deleting;
            // Open, Camera, Dropped and watcher files are kept as well.
            var source = _fileRepository[document.Path]?.Source;
            if (source != FileSource.Scanned && source != FileSource.SpooledImport && source != FileSource.Devised)
                return;
            // Delete failures are ignored, and the document stays in the list and the repository
            // either way.
            try
            {
                File.Delete(document.Path);
            }
            catch
            {
            }
        }

        /// <summary>A new temporary file name of the type; DeleteTmpData deletes it.</summary>
        public string CreateTempFileName(FileType fileType)
        {
            // The random name already has its own dotted part, so the result carries two dots
            // before the lowercased enum name; the file itself is not created here.
            var fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "." + fileType.ToString().ToLowerInvariant());
            _tempFiles.Add(fileName);
            return fileName;
        }

        /// <summary>Deletes the temporary files made here and forgets the composition saved last.</summary>
        public void DeleteTmpData()
        {
            // Failed deletes are swallowed and the list is cleared regardless, so such files are
            // no longer tracked.
            foreach (var fileName in _tempFiles)
            {
                try
                {
                    File.Delete(fileName);
                }
                catch
                {
                }
            }
            _tempFiles.Clear();
            OpenComposition.Clear();
        }

        private async Task<RadOpenFileDialog> GetOpenFileDialog(bool serverEnabled = false)
        {
            // A reused dialog only has its folder and filter index refreshed; its filters stay as
            // built the first time, so serverEnabled matters only on that first call.
            if (_dialog != null)
            {
                _dialog.InitialDirectory = _lastPath;
                // Clamps to 1, the combined entry, when no filter has been chosen yet.
                _dialog.FilterIndex = _selectedFormat >= 1 ? _selectedFormat : 1;
                return _dialog;
            }

            _dialog = new RadOpenFileDialog()
            {
                Owner = _view,
                RestoreDirectory = true,
                InitialDirectory = _lastPath,
                MultipleSelection = true,
            };

            // Hooked once, since the dialog is created once.
            _dialog.DirectoryRequesting += DialogDirectoryRequesting;

            await SetDialogFilters(_dialog, serverEnabled);

            return _dialog;
        }

        private static void DialogDirectoryRequesting(object sender, DirectoryRequestingEventArgs e)
        {
            // With no drive list, nothing is hidden.
            if (GroupPolicyDrive.DrivesToFilter == null)
                return;

            // Cancels the listing of any directory whose name is in the policy list.
            e.Cancel = GroupPolicyDrive.DrivesToFilter.Contains(e.Directory.Name);
        }

        private async Task SetDialogFilters(IFileExtensionFilterable dialog, bool serverEnabled = false)
        {
            var filterExtensions = (IList<string>)null;

            try
            {
                // The server is asked only when it is enabled and a web service exists; any
                // failure, including the running check, falls through to the defaults.
                if (_webService != null && serverEnabled)
                {
                    await _webService.CheckWebServiceIsRunning();
                    var allowedExt = _webService.ServerInformation?.SupportedDocumentFormats;
                    filterExtensions = allowedExt?.OrderBy(f => f).ToList();
                }
            }
            catch
            {
            }

            // An empty server list also falls back to the defaults.
            if (filterExtensions == null || !filterExtensions.Any())
            {
                filterExtensions = new[]
                {
                        "*.jpg",
                        "*.bmp",
                        "*.gif",
                        "*.tif",
                        "*.png",
                        "*.jpeg",
                        "*.jp2",
                        "*.pdf",
                        "*.txt",
                        "*.xls",
                        "*.xlsx"
                    };
            }

            // Builds the first, combined entry: the Images resource text, a pipe, then all
            // patterns joined by semicolons, e.g. [Images]|*.jpg;*.bmp;...;*.xlsx, with the
            // trailing semicolon trimmed.
            var allFilters = filterExtensions.Aggregate(Properties.Resources.Images + "|", (current, filter) => current + filter + ";").Trim(new[] { ';' });
            // Then adds one entry per pattern. Trim('.') strips dots only at the ends, so *.jpg
            // yields the label *.JPG followed by the Files resource text and |*.jpg, while a
            // server value of .jpg would yield JPG; the trailing pipe is trimmed.
            var filters = filterExtensions.Aggregate("", (current, filter) => current + filter.Trim(new[] { '.' }).ToUpper() + " " + Properties.Resources.Files + "|" + filter + "|").Trim(new[] { '|' });
            dialog.Filter = allFilters + "|" + filters;
            // Index 1 selects the combined entry.
            dialog.FilterIndex = _selectedFormat >= 1 ? _selectedFormat : 1;
        }

        private static int GetSelectedFilterIndex(FrameworkElement dialog)
        {
            // Read by reflection, so a missing or non-int property gives 1. The value is treated
            // as zero-based: 0 gives 1, the combined entry, and 2 gives 3.
            var selectedFilterIndex = dialog.GetType().GetProperty("SelectedFilterIndex")?.GetValue(dialog) as int?;
            return selectedFilterIndex.HasValue ? selectedFilterIndex.Value + 1 : 1;
        }
    }
}
