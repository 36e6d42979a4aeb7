namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when documents in the viewer changed.
    /// </summary>
    public class DocumentsChangedEvent
    {
        /// <summary>
        /// Holds only whether any document remains, not the documents themselves; subscribers must
        /// query the viewer for the contents.
        /// </summary>
        private readonly bool anyDocuments;


        public bool AnyDocuments => anyDocuments;

        public DocumentsChangedEvent(bool anyDocuments)
        {
            this.anyDocuments = anyDocuments;
        }
    }
}
