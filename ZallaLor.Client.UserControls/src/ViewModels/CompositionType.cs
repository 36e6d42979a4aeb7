namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// State of one entry when pages are composed; the explicit values keep the numbering fixed.
    /// </summary>
    public enum CompositionType
    {
        DocumentPage = 0,
        Deleted = 1,
        Splitter = 2,
        InsertedBlankPage = 3,
    }

    /// <summary>What a composition page is, as the workspace asks it (read from its CompositionType and edits).</summary>
    public enum ThumbnailState
    {
        Loaded,
        Edited,
        Deleted,
        Separator,
        Blank,
    }

    /// <summary>Whether a page's thumbnail image has been fetched yet.</summary>
    public enum ThumbnailLoadState
    {
        Empty,
        Loaded,
    }

    /// <summary>A composition page that stands for one page, or for a zoomed multi-page image.</summary>
    public enum ThumbnailType
    {
        Page,
        MultiPageZoomedImage,
    }

    /// <summary>Upload state of a composition page.</summary>
    public enum CompositionStatus
    {
        None,
        Sending,
        Sent,
    }

    /// <summary>A composition step asked of a page: insert a blank page, insert a splitter, delete.</summary>
    public enum CompositionActionType
    {
        Insert,
        InsertSplitter,
        Delete,
    }
}
