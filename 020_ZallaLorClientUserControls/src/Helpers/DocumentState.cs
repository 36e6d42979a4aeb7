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
}
