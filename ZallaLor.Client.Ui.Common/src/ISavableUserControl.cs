namespace ZallaLor.Client.Ui.Common
{
    /// <summary>
    /// A settings control that reports unsaved changes and saves them on request.
    /// </summary>
    public interface ISavableUserControl
    {
        bool Modified { get; }

        /// <summary>
        /// Returns false when the changes could not be saved.
        /// </summary>
        bool Save();
    }
}
