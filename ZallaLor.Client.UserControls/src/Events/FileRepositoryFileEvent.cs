namespace ZallaLor.Client.UserControls.Events
{
    using ZallaLor.Client.UserControls.Interfaces;

    /// <summary>
    /// Raised when a file has been added, removed or changed state
    /// within the document file repository.
    /// </summary>
    public class FileRepositoryFileEvent
    {
        /// <summary>
        /// Tells subscribers what happened to RepositoryFile. Added and Removed change repository
        /// membership; StateChanged leaves the file in place.
        /// </summary>
        public enum FileEventType
        {
            /// <summary>
            /// The file has been added to the document file repository.
            /// </summary>
            Added,
            /// <summary>
            /// The file has been removed from the document file repository.
            /// </summary>
            Removed,
            /// <summary>
            /// The state of the file has changed.
            /// </summary>
            StateChanged
        }
        
        private readonly IRepositoryFile repositoryFile;
        private readonly FileEventType eventType;
        
        public IRepositoryFile RepositoryFile => repositoryFile;

        public FileEventType EventType => eventType;

        /// <summary>
        /// Both values are stored as given; nothing rejects a null file.
        /// </summary>
        public FileRepositoryFileEvent(IRepositoryFile repositoryFile, FileEventType eventType)
        {
            this.repositoryFile = repositoryFile;
            this.eventType = eventType;
        }
    }
}
