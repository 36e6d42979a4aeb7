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
using ZallaLor.WebService.Json.Dto;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class DocumentManager
    {
        private int _selectedFormat;
        private string _lastPath;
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

        public DocumentManager(DocumentManager documentmanager)
        {
            _webService = documentmanager._webService;
            _fileRepository = documentmanager._fileRepository;
            _eventAggregator = documentmanager._eventAggregator;
            _documents = new BindableCollection<Document>();
            _documents.AddRange(documentmanager.Documents);
        }

        public void SetOwner(System.Windows.Controls.UserControl owner)
        {
            _view = owner;
        }

        public void Clear()
        {
            _fileRepository.Clear();
            _documents.Clear();
        }

        public async Task<List<Document>> OpenDocumentAsync(string initialDirectory, int thumbnailScale, bool serverEnabled = false)
        {
            _lastPath = initialDirectory;

            var dialog = await GetOpenFileDialog(serverEnabled);

            dialog.ShowDialog();

            if (dialog.DialogResult != true || !dialog.FileNames.Any())
                return null;

            var fileName = (string)null;
            var documents = new List<Document>();

            await _eventAggregator.PublishOnBackgroundThreadAsync(new SetShowBusyEvent(true, Properties.Resources.PleaseWait));
            await Task.Run(() =>
            {
                foreach (var file in dialog.FileNames)
                {
                    fileName = file;
                    var document = AddDocument(file, FileSource.Open, true, thumbnailScale);
                    documents.Add(document);
                }
                _lastPath = Path.GetDirectoryName(fileName);
            });

            _selectedFormat = GetSelectedFilterIndex(dialog);

            await _eventAggregator.PublishOnBackgroundThreadAsync(new SetShowBusyEvent(false));

            return documents;
        }

        public Document AddDocument(string fileName, int thumbnailScale)
        {
            var document = _documents.SingleOrDefault(d => string.Compare(d.FileName, fileName, StringComparison.InvariantCultureIgnoreCase) == 0);

            if (document != null)
                return document;

            document = new Document(fileName, _eventAggregator, thumbnailScale);

            if (document.ImageStoreProvider == null)
                return document;

            Documents.Add(document);
            return document;
        }

        public Document AddDocument(string fileName, FileSource fileSource, bool mustBeUploaded, int thumbnailScale)
        {
            var document = AddDocument(fileName, thumbnailScale);
            _fileRepository.Add(fileName, fileSource, mustBeUploaded);
            return document;
        }

        public void RemoveDocument(Document document)
        {
            if (document == null) return;

            _documents.Remove(document);
            _fileRepository.Remove(document.FileName);
            document.Dispose();
        }

        public BindableCollection<Document> Documents
        {
            get { return _documents; }
        }

        private async Task<RadOpenFileDialog> GetOpenFileDialog(bool serverEnabled = false)
        {
            if (_dialog != null)
            {
                _dialog.InitialDirectory = _lastPath;
                _dialog.FilterIndex = _selectedFormat >= 1 ? _selectedFormat : 1;
                return _dialog;
            }

            _dialog = new RadOpenFileDialog()
            {
                Owner = Window.GetWindow(_view),
                RestoreDirectory = true,
                InitialDirectory = _lastPath,
                MultipleSelection = true,
            };

            _dialog.DirectoryRequesting += DialogDirectoryRequesting;

            await SetDialogFilters(_dialog, serverEnabled);

            return _dialog;
        }

        private static void DialogDirectoryRequesting(object sender, DirectoryRequestingEventArgs e)
        {
            if (GroupPolicyDrive.DrivesToFilter == null)
                return;

            e.Cancel = GroupPolicyDrive.DrivesToFilter.Contains(e.Directory.Name);
        }

        private async Task SetDialogFilters(IFileExtensionFilterable dialog, bool serverEnabled = false)
        {
            var filterExtensions = (IList<string>)null;

            try
            {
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

            var allFilters = filterExtensions.Aggregate(Properties.Resources.Images + "|", (current, filter) => current + filter + ";").Trim(new[] { ';' });
            var filters = filterExtensions.Aggregate("", (current, filter) => current + filter.Trim(new[] { '.' }).ToUpper() + " " + Properties.Resources.Files + "|" + filter + "|").Trim(new[] { '|' });
            dialog.Filter = allFilters + "|" + filters;
            dialog.FilterIndex = _selectedFormat >= 1 ? _selectedFormat : 1;
        }

        private static int GetSelectedFilterIndex(FrameworkElement dialog)
        {
            var selectedFilterIndex = dialog.GetType().GetProperty("SelectedFilterIndex")?.GetValue(dialog) as int?;
            return selectedFilterIndex.HasValue ? selectedFilterIndex.Value + 1 : 1;
        }
    }
}
