namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Asks for the upload entry of the named file to be removed.
    /// </summary>
    public class RemoveUploadEvent
    {
        public string FullName { get; }

        public RemoveUploadEvent(string fullName)
        {
            FullName = fullName;
        }
    }
}
