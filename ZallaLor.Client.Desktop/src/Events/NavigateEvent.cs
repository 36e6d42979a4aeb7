namespace ZallaLor.Client.Desktop.Events
{
    public class NavigateEvent
    {
        public enum Screen
        {
            Main,
            Settings
        }
        

        private readonly Screen to;
        public Screen To { get { return to; } }
        public NavigateEvent(Screen to)
        {
            this.to = to;
        }
    }
}
