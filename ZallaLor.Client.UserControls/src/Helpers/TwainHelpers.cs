using ZallaLor.Client.Settings;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Defaults of a template made or loaded on the Qualeto templates settings page.
    /// </summary>
    public static class TwainHelpers
    {
        /// <summary>What goes before the page number appended to an output file name.</summary>
        public const string AppendPageNumberWithPrefixDefault = "_";

        /// <summary>Fills what a stored template left unset.</summary>
        public static void ApplyDefaults(QualetoTemplateBase template)
        {
            if (string.IsNullOrEmpty(template.AppendPageNumberWithPrefix))
                template.AppendPageNumberWithPrefix = AppendPageNumberWithPrefixDefault;
        }
    }
}
