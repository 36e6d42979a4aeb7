namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Tells the settings window whether a page holds unsaved changes (true), so its title can show it.
    /// </summary>
    public class UpdateManageSettingsDialogTitle
    {
        public bool IsDirty { get; }

        public UpdateManageSettingsDialogTitle(bool isDirty)
        {
            IsDirty = isDirty;
        }
    }
}
