/*
 * Represents one folder as a node with an id, a display name, a parent link and a subfolder list
 * that callers fill. Path is rebuilt on each read from the parent chain.
 */
using Qualeto.Types;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace Qualeto.Connector.RenmeNex.Models
{
    /// <summary>
    /// Represents a <see cref="Folder"/> tree member in the RenmenexConnectorWindow tree.
    /// </summary>
    public class UserFolder : ViewModelBase
    {
        private readonly string _folderDisplayName;
        private readonly string _id;
        private readonly UserFolder _parent;
        /// <summary>
        /// Read-only reference; subfolders are added through it by callers.
        /// </summary>
        private readonly ThreadSafeObservableCollection<UserFolder> _subFolders = new ThreadSafeObservableCollection<UserFolder>();

        public UserFolder(UserFolder parent, string id, string folderDisplayName) : base(null)
        {
            _parent = parent;
            _id = id;
            _folderDisplayName = folderDisplayName;
        }

        public string FolderDisplayName => _folderDisplayName;

        public string Id => _id;

        public UserFolder Parent => _parent;
        /// <summary>
        /// A root "Home" with a child "Scans" gives "\Home\Scans", recomputed by recursion on every
        /// read.
        /// </summary>
        public string Path => Parent == null ? @"\" + FolderDisplayName : Parent.Path + @"\" + FolderDisplayName;

        public ThreadSafeObservableCollection<UserFolder> SubFolders
        {
            get { return _subFolders; }
        }
    }
}
