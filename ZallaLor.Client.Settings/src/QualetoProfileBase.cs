namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Class representing a profile with default values for the composition.
    /// </summary>
    public class QualetoProfileBase
    {
        /// <summary>
        /// Get or set name of profile.
        /// </summary>
        public string ProfileName { get; set; }

        /// <summary>
        /// Get or set displayname of profile.
        /// </summary>
        public string ProfileDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the default folder path for the composition.
        /// </summary>
        public string CompositionDefaultFolder { get; set; }

        /// <summary>
        /// Gets or sets the default size of the thumbnails.
        /// </summary>
        public int DefaultThumbnailSize { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if documents are loaded into the composition.
        /// </summary>
        public bool LoadDocumentsIntoComposition { get; set; }

        /// <summary>
        /// Gets or sets the file name of the layout.
        /// </summary>
        public string LayoutFileName { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if the profile's layout is loaded with the profile.
        /// </summary>
        public bool LoadLayout { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if the layout is saved to the profile's layout file on exit.
        /// </summary>
        public bool SaveLayoutOnExit { get; set; }

        /// <summary>
        /// Gets or sets the folder of the profile's audio/video recordings.
        /// </summary>
        public string AudioVideoFolder { get; set; }

        /// <summary>
        /// Gets or sets the indexes of the profile's audio/video recordings.
        /// </summary>
        public string AudioVideoIndexes { get; set; }

        /// <summary>
        /// The file format name of a TIFF profile, the format of the default profile.
        /// </summary>
        public const string TiffFileFormat = "Tiff";

        /// <summary>
        /// Gets or sets the template the profile applies to.
        /// </summary>
        public string Template { get; set; }

        /// <summary>
        /// Gets or sets the image quality of the profile.
        /// </summary>
        public string ImageQuality { get; set; }

        /// <summary>
        /// Gets or sets the number of images per page.
        /// </summary>
        public int ImagesPerPage { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if multipage GIF files are cut into single pages.
        /// </summary>
        public bool AutocutMultipageGif { get; set; }

        /// <summary>
        /// Gets or sets the file format of the profile.
        /// </summary>
        public string FileFormat { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if captured documents are opened in the document viewer.
        /// </summary>
        public bool OpenInDocumentViewer { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if a document's metadata is uploaded when it comes into the repository.
        /// </summary>
        public bool UploadMetadata { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if the profile asks its questions as a group.
        /// </summary>
        public bool QuestionGroup { get; set; }

        /// <summary>
        /// Gets or sets a flag that indicates if the documents pane is hidden.
        /// </summary>
        public bool HideDocumentPane { get; set; }

        /// <summary>
        /// Gets or sets the page of the layout shown for the profile.
        /// </summary>
        public string CurrentPivotPage { get; set; }
    }
}
