namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>Whether a document's pages are still being read.</summary>
    public enum DocumentState
    {
        Pending,
        Loaded,
    }

    /// <summary>Where a document came from: a file, or pages of the composition saved as one.</summary>
    public enum DocumentSource
    {
        File,
        CompositionControl,
    }

    /// <summary>The state of a file or document on its way to the server.</summary>
    public enum DocumentUploadState
    {
        Imported,
        Toupload,
        Uploading,
        Uploaded,
        Skipped,
        DeletedFromDevice,
    }

    /// <summary>A document, or one that stands as a separator between documents.</summary>
    public enum DocType
    {
        Document,
        Separator,
    }

    /// <summary>The kind of a temporary file; its name is the file's extension.</summary>
    public enum FileType
    {
        Tiff,
        Pdf,
        Jpg,
        Png,
    }
}
