namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Plain data holder for one watched folder. Nothing here validates or links the values.
    /// AutoLoadFolder and AutoLoadFilter apply only when AutoLoadFolderEnabled is true, and
    /// AutoLoadExistingDocuments and DeleteDocumentFromHotFolderWhenRemoved shape what happens to
    /// files in that folder. HotFolderGuid identifies the entry, while HotFolderName and
    /// HotFolderDisplayName are free text.
    /// </summary>
    public class HotFolderBase
    {
        /// <summary>
        /// Gets or sets the unique id of the hot folders
        /// </summary>
        public string HotFolderGuid
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the hot folder
        /// </summary>
        public string HotFolderName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the displayname of the hot folder
        /// </summary>
        public string HotFolderDisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if the hot folder is enabled or not
        /// </summary>
        public bool IsEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if the hot folder will automatically watch a folder or not
        /// </summary>
        public bool AutoLoadFolderEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if the hot folder will load existing documents at startup or not
        /// </summary>
        public bool AutoLoadExistingDocuments
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets if the hot folder shall delete the documents or not once removed
        /// </summary>
        public bool DeleteDocumentFromHotFolderWhenRemoved
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the path of the folder who shall be watched if applicable
        /// </summary>
        public string AutoLoadFolder
        {
            // No check for null, empty or missing paths is made here. Callers that watch the
            // folder must handle these cases.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the filter applied of the folder who shall be watched if applicable
        /// </summary>
        public string AutoLoadFilter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the location shown for the folder; not stored, InputSettings works it out from the path
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets if the documents of the folder are loaded asynchronously
        /// </summary>
        public bool Async { get; set; }

        /// <summary>
        /// Gets or sets the file extensions that are not loaded from the folder
        /// </summary>
        public string ExcludedExtensions { get; set; }

        /// <summary>
        /// Gets or sets if scanning into the folder is enabled
        /// </summary>
        public bool ScanEnabled { get; set; }

        /// <summary>
        /// Gets or sets if the documents are kept in the folder after they are loaded
        /// </summary>
        public bool IsRetain { get; set; }

        /// <summary>
        /// Gets or sets when the folder's documents are handled: daily, weekly or monthly
        /// </summary>
        public bool Daily { get; set; }
        public bool Weekly { get; set; }
        public bool Monthly { get; set; }

        /// <summary>
        /// Gets or sets if the documents are deleted or renamed then
        /// </summary>
        public bool Delete { get; set; }
        public bool Rename { get; set; }

        /// <summary>
        /// Gets or sets the folder the documents are moved to
        /// </summary>
        public string DestinationPath { get; set; }

        /// <summary>
        /// Gets or sets the scripts run on the folder
        /// </summary>
        public string Scripts { get; set; }
    }
}
