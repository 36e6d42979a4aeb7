namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Error texts of the question controls, read by name from Properties/Resources.resx.
    /// </summary>
    public static class ControlResources
    {
        public static class Errors
        {
            public static string QuestionLoadPickListError => Language.Get();
            public static string QuestionLoadPickListCaption => Language.Get();
        }
    }
}

namespace Pelreno.ZallaLor.Client.UserControls.Resources
{
    using global::ZallaLor.Client.UserControls;

    /// <summary>
    /// Tooltips of the question controls, read by name from Properties/Resources.resx.
    /// </summary>
    public static class Tooltips
    {
        public static string Tooltip_RegexDoesntMatch => Language.Get();
        public static string Tooltip_EntryInvalid => Language.Get();
        public static string Tooltip_MinLengh => Language.Get();
        public static string Tooltip_Characters => Language.Get();
        public static string Tooltip_InputMask => Language.Get();
        public static string Tooltip_OcrButton => Language.Get();
        public static string Tooltip_BarcodeButton => Language.Get();
        public static string Tooltip_Required_Question => Language.Get();
    }
}
