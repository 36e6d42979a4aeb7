/*
 * Names the upload item to remove by its file name. The name is stored as given, without checks,
 * and cannot change.
 */
namespace ZallaLor.Client.UserControls.Events
{
    public class RemoveUploadItemEvent
    {
        #region Members

        private readonly string filename;

        #endregion

        #region Constructor

        public RemoveUploadItemEvent(string filename)
        {
            this.filename = filename;
        }

        #endregion

        #region Properties

        public string FileName => filename;

        #endregion
    }
}
