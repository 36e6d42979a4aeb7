using Braravik.Engine.Standard;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // The engine configuration D.10 declares (its line 97), held here so the scan and document helpers
    // that read it build while the rest of the class waits for issue 16; drop this piece when .10.cs
    // comes in.
    public partial class DesktopClientMainViewModel
    {
        public static Configure _configure = new();
    }
}
