/*
 * A node in a folder-browsing tree whose children are loaded lazily by Browse. Each node builds
 * its own BrowseHelper from the web service, event aggregator, template and picklist GUIDs and
 * optional credential. Browse asks the helper either for picklist entries or for folders found
 * with answers collected through an event. IsBusy raises property change notifications so the UI
 * can show loading while Browse runs.
 */
using Caliburn.Micro;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Views;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class BrowseTreeViewItem : PropertyChangedBase
    {
        private readonly string _picklistGuid;
        private readonly string _path;
        private readonly string _fullName;
        private readonly string _folderName;
        private readonly string _displayName;
        private readonly BrowseTreeViewItem _parent;
        private readonly BindableCollection<BrowseTreeViewItem> _subFolders;
        private readonly BrowseHelper _browseHelper;

        protected readonly IEventAggregator EventAggregator;

        public string Path { get { return _path; } }
        public string FullName { get { return _fullName; } }
        public string FolderName { get { return _folderName; } }
        public string DisplayName { get { return _displayName; } }
        public BrowseTreeViewItem Parent { get { return _parent; } }
        public BindableCollection<BrowseTreeViewItem> SubFolders { get { return _subFolders; } }
        
        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        public BrowseTreeViewItem(IWebService webService, IEventAggregator eventAggregator, string templateGuid, string picklistGuid, BrowseTreeViewItem parent, string path, string folderName, System.Net.NetworkCredential _networkCredential = null)
        {
            EventAggregator = eventAggregator;
            _picklistGuid = picklistGuid;
            _parent = parent;
            _path = path;
            _folderName = folderName;
            // Example: Path "root" and folderName "sub" give "root\sub" on Windows; an empty or
            // null Path gives just "sub".
            _fullName = string.IsNullOrEmpty(Path) ? folderName : System.IO.Path.Combine(Path, folderName);
            // Example: parent folder "Docs" and folder "Archive" give "Docs-\Archive"; a root node
            // shows only its own name.
            _displayName = parent == null ? folderName : $"{parent.FolderName}-\\{folderName}";
            _browseHelper = new BrowseHelper(webService, eventAggregator, templateGuid, _picklistGuid, _networkCredential);
            _subFolders = new BindableCollection<BrowseTreeViewItem>();
            IsBusy = false;
            
        }

        /// <summary>
        /// Callers cannot await this method; the finally block clears IsBusy even if a lookup
        /// throws.
        /// </summary>
        public async void Browse()
        {
            // Children are loaded once; a node whose lookup returned nothing will query again on
            // the next call.
            if (SubFolders.Any())
                return;

            IsBusy = true;
            try
            {
                SubFolders.Clear();
                GetAnsweredQuestionsEvent args = new(_picklistGuid);
                // The event is published and awaited before the folder branch reads args.Answers,
                // so those answers come from the same event object.
                await EventAggregator.PublishOnUIThreadAsync(args);
                // A non-empty picklist GUID selects the picklist lookup, and the answers are not
                // used in that branch.
                if (!string.IsNullOrEmpty(_picklistGuid))
                {
                    IEnumerable<BrowseTreeViewItem> propertyNodes = await _browseHelper.BrowsePicklistFolder(this, FullName);
                    SubFolders.AddRange(propertyNodes);
                    args = null;
                }
                else
                {
                    IEnumerable<BrowseTreeViewItem> folders = await _browseHelper.Browse(this, FullName, args.Answers);
                    SubFolders.AddRange(folders);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
