/*
 * Produces child folder items for a browse tree, taking folder names from the local or network
 * file system, from the web service's browse call, or from its picklist browse call. Each public
 * method hands a callback to Execute, which supplies an empty list. The callback ends in
 * BuildList, which wraps each folder name in a BrowseTreeViewItem carrying the same service,
 * aggregator, GUIDs and credential this helper holds, so child items can browse further on their
 * own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Caliburn.Micro;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class BrowseHelper
    {
        private readonly IWebService _webService;
        private readonly IEventAggregator _eventAggregator;
        private readonly string _templateGuid;
        private readonly string _picklistGuid;
        private readonly NetworkCredential _networkCredential;

        public BrowseHelper(IWebService webService, IEventAggregator eventAggregator, string templateGuid, string picklistGuid, NetworkCredential networkCredential)
        {
            _webService = webService;
            _eventAggregator = eventAggregator;
            _templateGuid = templateGuid;
            _picklistGuid = picklistGuid;
            _networkCredential = networkCredential;
        }

        /// <summary>
        /// Lists only the immediate subdirectories of path and keeps just the last segment of each,
        /// so "C:\Data\Reports" becomes "Reports"; an access or I/O failure ends up as the single
        /// error item from Execute.
        /// </summary>
        public async Task<IEnumerable<BrowseTreeViewItem>> BrowseFileSystem(BrowseTreeViewItem parent, string path)
        {
            return await Execute(async list =>
            {
                if (LocalStorage.PathIsNetworkPath(path)) //if path is network path authenticate before fetching folders...
                    NetworkShareAccesser.Access(path, _networkCredential);

                var folders = new List<string>();

                var directories = Directory.GetDirectories(path);
                for (int i = 0; i < directories.Length; i++)
                {
                    var newFolder = new DirectoryInfo(directories[i]).Name;

                    folders.Add(newFolder);
                }
                BuildList(parent, path, folders.ToArray(), list);
            });
        }

        public async Task<IEnumerable<BrowseTreeViewItem>> Browse(BrowseTreeViewItem parent, string path, IDictionary<string, string> answers)
        {
            // A template GUID equal to the text of Guid.Empty routes to plain file-system browsing
            // and skips the web service.
            if (_templateGuid == Guid.Empty.ToString())
                return await BrowseFileSystem(parent, path);

            return await Execute(async list =>
            {
                var response = await _webService.BrowseAsync(path, answers);

                // When the service returns no folder array, the local directories under path are
                // used instead; these are full paths, not the bare names BrowseFileSystem
                // produces.
                if (response?.Folders == null)
                    response.Folders = Directory.GetDirectories(path, "*.", SearchOption.TopDirectoryOnly);


                BuildList(parent, response.Path, response.Folders, list);
            });
        }

        public async Task<IEnumerable<BrowseTreeViewItem>> BrowsePicklistFolder(BrowseTreeViewItem parent, string path)
        {
            // Without a picklist GUID no event is published and the service is not called.
            if (string.IsNullOrEmpty(_picklistGuid))
                return new List<BrowseTreeViewItem>();

            var answersEvent = new GetAnsweredQuestionsEvent(_picklistGuid);

            // Awaiting the publish lets handlers fill answersEvent.Answers before the service call
            // below reads them.
            await _eventAggregator.PublishOnUIThreadAsync(answersEvent);

            return await Execute(async list =>
            {
                var response = await _webService.BrowsePicklistAsync(_templateGuid, _picklistGuid, path, answersEvent.Answers);

                BuildList(parent, path, response?.Folders, list);

            });
        }

        /// <summary>
        /// An exception from the callback is swallowed and an item labelled "error" with no parent,
        /// path or credential is appended, so callers get a list instead of a fault; items already
        /// added stay in the list.
        /// </summary>
        private async Task<IEnumerable<BrowseTreeViewItem>> Execute(Func<List<BrowseTreeViewItem>, Task> doBrowse)
        {
            var list = new List<BrowseTreeViewItem>();
            try
            {
                await doBrowse(list);

            }
            catch (Exception)
            {
                list.Add(new BrowseTreeViewItem(_webService, _eventAggregator, _templateGuid, _picklistGuid, null, null, "error", null));
            }
            return list;
        }

        private void BuildList(
             BrowseTreeViewItem parent,
             string path,
             string[] folders,
            List<BrowseTreeViewItem> list)
        {
            // An empty folder array adds nothing and leaves the list empty.
            if (!folders.Any())
                return;
            var items = folders.Select(folder => new BrowseTreeViewItem(_webService, _eventAggregator, _templateGuid, _picklistGuid, parent, path, folder, _networkCredential));
            list.AddRange(items);
        }
    }
}
