namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// True while the questions panel reloads its templates.
    /// </summary>
    public class IsReloadBusyEvent
    {
        public bool IsBusy { get; }

        public IsReloadBusyEvent(bool isBusy)
        {
            IsBusy = isBusy;
        }
    }
}
