namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Published when a document's upload starts (Add true) or ends, with the item the taskbar shows for it.
    /// </summary>
    public class AddTaskbarEvent
    {
        public AddTaskbarEvent(bool add, DocumentTaskbarItem item)
        {
            Add = add;
            Item = item;
        }

        public bool Add { get; }

        public DocumentTaskbarItem Item { get; }
    }

    /// <summary>
    /// A document as the taskbar lists it: its file.
    /// </summary>
    public class DocumentTaskbarItem
    {
        public DocumentTaskbarItem(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
