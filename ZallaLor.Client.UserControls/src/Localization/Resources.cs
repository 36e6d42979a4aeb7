/*
 * Exposes caption texts as static string properties, in nested classes that group them by where
 * they appear. No property takes an argument or stores a value; each read calls Language.Get()
 * anew. The property's own name is therefore what selects the text, and renaming a property
 * changes which resource it reads.
 */
namespace ZallaLor.Client.UserControls.Localization
{
    /// <summary>
    /// Captions grouped by the window that shows them, read by name from Properties/Resources.resx like
    /// <see cref="Language"/>.
    /// </summary>
    public static class Resources
    {
        public static class Common
        {
            public static string Enabled => Language.Get();
        }

        public static class Dialogs
        {
            public static string NewHotFolder => Language.Get();
            public static string EmptyName => Language.Get();
            public static string ThisFolderExist => Language.Get();
        }

        public static class MainWindow
        {
            public static string ScanProfile => Language.Get();
        }

        /// <summary>
        /// This Window class holds tab captions. Inside Resources, the name Window means this
        /// class, not System.Windows.Window.
        /// </summary>
        public static class Window
        {
            public static string TabConnectors => Language.Get();
            public static string TabConnections => Language.Get();
            public static string TabConnectorsSettings => Language.Get();
        }

        public static class Options
        {
            /// <summary>
            /// Nesting goes two levels here, so callers write Resources.Options.Input plus the
            /// caption name. Moving a property to another group changes that path but not the
            /// resource name it reads.
            /// </summary>
            public static class Input
            {
                public static string ExcludedExtensionsTooltip => Language.Get();
                public static string ExcludedFilesTooltip => Language.Get();
                public static string AutoSelectTwainSourceCaption => Language.Get();
                public static string SuppressDriverUiCaption => Language.Get();
                public static string ScanProfilesCaption => Language.Get();
                public static string UseDeviceCapabilitiesCaption => Language.Get();
                public static string SourceCaption => Language.Get();
                public static string ResolutionCaption => Language.Get();
                public static string ColorsCaption => Language.Get();
                public static string TypeCaption => Language.Get();
                public static string OrientationCaption => Language.Get();
                public static string SidesCaption => Language.Get();
                public static string SizeCaption => Language.Get();
                public static string DeviceCapabilitiesCaption => Language.Get();
                public static string ReloadTwainSourcesCaption => Language.Get();
                public static string ADFCaption => Language.Get();
                public static string GlassCaption => Language.Get();
                public static string HotFoldersHeader => Language.Get();
                public static string TwainSourcesHeader => Language.Get();
                public static string OutlookPluginHeader => Language.Get();
                public static string AutoLoadFolderCaption => Language.Get();
                public static string CreateCaption => Language.Get();
            }
        }
    }
}
