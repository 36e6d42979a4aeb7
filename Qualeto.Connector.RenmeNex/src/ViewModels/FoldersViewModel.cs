using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Qualeto.Connector.RenmeNex.Api.Classes;
using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.Models;
using Qualeto.Connector.RenmeNex.Properties;
using Qualeto.Types;

namespace Qualeto.Connector.RenmeNex.ViewModels
{
    public class FoldersViewModel : PicklistViewModelBase
    {
        private readonly ObservableCollection<UserFolder> _folders = new ThreadSafeObservableCollection<UserFolder>();
        private readonly string _currentFolder;
        private readonly FolderService _folderService;
        private CancellationTokenSource _cancellationTokenSource;
        private UserFolder _selectedFolder;
        private FolderSource _folderSource;

        public FoldersViewModel()
        {
        }

        public FoldersViewModel(Window owner, IConnection connection, string currentFolder, FolderSource folderSource) : base(owner)
        {
            // Prefixing "\Home" makes the first path segment match the root node, which
            // GetFoldersAsync always names "Home". For example, "\Scans\2" becomes
            // "\Home\Scans\2".
            _currentFolder = $@"\Home{currentFolder}";
            _folderService = new FolderService(connection, new ResponseParser());
            _folderSource = folderSource;
        }

        protected override void OnDispose()
        {
        }

        public void Cancel()
        {
            // This does nothing before the first load, because the source is still null.
            _cancellationTokenSource?.Cancel();
        }

        #region TreeView

        /// <summary>
        /// Folders
        /// </summary>
        public ObservableCollection<UserFolder> Folders => _folders;

        /// <summary>
        /// Set current folder.
        /// </summary>
        public UserFolder SelectedFolder
        {
            get { return _selectedFolder; }
            set
            {
                _selectedFolder = value;
                if (_selectedFolder == null) return;

                // Each selection replaces the token source, so Cancel only reaches the most recent
                // subfolder load. The returned task is not awaited, so the setter returns before
                // the load ends.
                _cancellationTokenSource = new CancellationTokenSource();
                GetSubFoldersExAsync(_selectedFolder, _cancellationTokenSource.Token);
            }
        }

        #endregion

        #region Combobox

        /// <summary>
        /// Set folder source.
        /// </summary>
        public FolderSource FolderSource
        {
            get { return _folderSource; }
            set
            {
                _folderSource = value;

                OnPropertyChanged(nameof(FolderSource));

                GetFoldersAsync();
            }
        }

        #endregion

        #region GetFolders

        /// <summary>
        /// Load folders.
        /// </summary>
        /// <returns></returns>
        public async Task GetFoldersAsync()
        {
            //Prepare task cancellation
            _cancellationTokenSource = new CancellationTokenSource();

            //Showing busy, execute task and catching exceptions
            await ExecuteDmsAction(async (token) =>
                {
                    //Clear folder tree
                    Folders.Clear();

                    // The root node always gets the display name "Home", whichever source is
                    // chosen, because SelectCurrentFolder matches the first path segment against
                    // that name.
                    NodeEntryWrapper<NodeEntry> rootFolder;
                    //Get root folder async (user or shared)
                    if (FolderSource == FolderSource.User)
                    {
                        rootFolder = await _folderService.GetUserRootFolder(token);
                    }
                    else
                    {
                        rootFolder = await _folderService.GetUserSharedFolder(token);
                    }

                    //Check if operation was not cancelled
                    token.ThrowIfCancellationRequested();
                    //Create root folder node
                    var folder = new UserFolder(null, rootFolder.NodeEntry.Id, "Home");
                    //Add folder node to tree
                    Folders.Add(folder);

                    //Get subfolders (recursively)
                    if (Folders.Any()) await GetSubFoldersAsync(Folders.First(), token);

                    //Select current folder
                    await SelectCurrentFolder(_currentFolder, token);
                }, Resources.LoadingFolders,
                _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Get folder subfolders in async 
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task GetSubFoldersExAsync(UserFolder parentFolder, CancellationToken token)
        {
            //Change busy content - do not use ExecuteDmsAction method
            IsBusyContent = Resources.LoadingFolders;
            //Show busy when sub folders are loading
            var wasBusy = IsBusy;

            //Execute task with exception catching
            await ExecuteDmsAction(async (subToken) => { await GetSubFoldersAsync(parentFolder, subToken); },
                Resources.LoadingFolders,
                token);

            // ExecuteDmsAction sets IsBusy to false in its continuation. This line then puts back
            // the value from before the call, so a load started while already busy leaves the
            // indicator showing.
            IsBusy = wasBusy;
        }

        /// <summary>
        /// Immediately get folder subfolders 
        /// </summary>
        /// <param name="parentFolder"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task GetSubFoldersAsync(UserFolder parentFolder, CancellationToken token)
        {
            //Clear sub folders
            parentFolder.SubFolders.Clear();

            //Load sub folders (folders only)
            var folders = await _folderService.GetFoldersById(parentFolder.Id, token);

            //Process loaded folders
            foreach (var childFolder in folders.List.Entries)
            {
                //Cancel loading when user click Cancel button
                token.ThrowIfCancellationRequested();

                //Add sub folder node
                parentFolder.SubFolders.Add(new UserFolder(parentFolder, childFolder.NodeEntry.Id,
                    childFolder.NodeEntry.Name));
            }
        }

        /// <summary>
        /// Expand folder tree and select current folder.
        /// </summary>
        /// <param name="currentFolder"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private async Task SelectCurrentFolder(string currentFolder, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(currentFolder)) return;

            // Splitting on backslashes and dropping empty entries turns "\Home\Scans\2" into
            // ["Home","Scans","2"]. Leading, trailing or doubled separators therefore have no
            // effect.
            var parts = currentFolder.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries).ToList();

            ICollection<UserFolder> subFolders = null;
            UserFolder child = null;

            if (parts.Any())
            {
                //Find root node
                child = Folders.SingleOrDefault(f => string.Compare(parts[0], f.FolderDisplayName, StringComparison.InvariantCultureIgnoreCase) == 0);
                // The path does not start at the loaded root, so nothing is selected and
                // SelectedFolder stays as it was.
                if (child == null) return;

                //Prepare current node's sub folder collection
                subFolders = child.SubFolders;
            
                //Skip first node
                parts.RemoveAt(0);
            }

            // Walks down one level per segment, comparing names without regard to case. Each
            // matched node's children are loaded just before the next segment is looked up,
            // because only the root's children were loaded beforehand.
            while (parts.Any())
            {
                if (subFolders == null) return;

                //Find current node 
                var folder = subFolders.SingleOrDefault(f => string.Compare(parts[0], f.FolderDisplayName, StringComparison.InvariantCultureIgnoreCase) == 0);

                if (folder == null)
                {
                    // When a segment has no match, the walk stops and the deepest folder matched
                    // so far is selected instead of the full path.
                    break;
                }
          
                //Remove processed node
                parts.RemoveAt(0);
           
                // SingleOrDefault throws if two siblings share a name that differs only in case.
                // The exception faults the surrounding ExecuteDmsAction and is shown as an alert.
                child = folder;
                //Load sub folder
                await GetSubFoldersAsync(child, token);
            
                //Prepare current node's sub folder collection
                subFolders = child.SubFolders;
            }

            //Select current folder
            _selectedFolder = child;

            //Notify property changed
            OnPropertyChanged(nameof(SelectedFolder));
        }
        #endregion

        #region Resources

        public string WindowCaption => Resources.DVFolders;
        public string SelectButtonCaption => Resources.Select;
        public string CancelButtonCaption => Resources.Cancel;

        public string UserCaption => Resources.UserCaption;
        public string SharedCaption => Resources.SharedCaption;

        #endregion
    }
}
