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
}
