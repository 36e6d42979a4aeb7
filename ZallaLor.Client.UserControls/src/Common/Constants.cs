using System.IO;

namespace ZallaLor.Client.UserControls.Common
{
    /// <summary>
    /// Names and texts the workspace (DesktopClientMainViewModel) reads as Common.Constants.
    /// </summary>
    public static class Constants
    {
        public static readonly string DefaultTemplateName = ZallaLor.Client.Common.Constants.DefaultTemplateName;

        // Documents the workspace writes for a moment (screenshots, converted pages).
        public static string TempDocumentsFolderPath => Path.Combine(ZallaLor.Client.Common.Constants.TempFolder, "Documents");

        // The user's own layout file (Layout.config) as against the default one (DefaultLayout.config).
        public static readonly string UserSpecificLayoutNameFirstPart = Path.DirectorySeparatorChar + "Layout";

        // Key in the layout's data telling it was saved as the default layout, with its values.
        public const string SavingDefaultLayout = "SavingDefaultLayout";
        public const string TrueString = "True";
        public const string FalseString = "False";

        // Drag data format of composition pages, caption of an inserted splitter page and of a copied page.
        public const string CompositionThumbnail = "CompositionThumbnail";
        public const string SplitterPageCaption = "Splitter page";
        public const string Copy = " (copy)";
    }
}
