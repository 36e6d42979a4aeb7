/*
 * An immutable message carrying a single busy flag, set at construction.
 */
namespace ZallaLor.Client.UserControls.Events
{
    public class IsBusyEvent
    {
        private readonly bool isBusy;
        
        public bool IsBusy => isBusy;

        public IsBusyEvent(bool isBusy)
        {
            this.isBusy = isBusy;
        }
    }
}
