/*
 * Exposes shared dialog texts as static read-only properties, each calling Language.Get on every
 * read, so no text is cached in this class. Most calls pass no argument; the others pass an
 * explicit key string that differs from the property name.
 */
namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Texts the client's dialogs share, read by name from Properties/Resources.resx like <see cref="Language"/>.
    /// </summary>
    public static class SharedLocalization
    {
        /// <summary>
        /// Argument-less calls leave the choice of key entirely to Language.Get, so this class
        /// alone does not say which resource entry each of these reads.
        /// </summary>
        public static string Registration => Language.Get();
        public static string RegistrationInProgressCancelRequest => Language.Get();
        public static string Registering => Language.Get();
        public static string Register => Language.Get();
        public static string RegistrationHelp => Language.Get();
        public static string AsShownOnTheInvoice => Language.Get();
        public static string OperatingSystemVersion => Language.Get();
        public static string Name => Language.Get();
        public static string Description => Language.Get();
        public static string Yes => Language.Get();
        public static string No => Language.Get();
        public static string Cancel => Language.Get();
        public static string Ok => Language.Get();
        /// <summary>
        /// From here on, some properties pass their key explicitly; renaming such a property leaves
        /// the key unchanged, but changing the string breaks the lookup.
        /// </summary>
        public static string CreateTemplate => Language.Get("CreateNewTemplate");
        public static string TemplateName => Language.Get("EnterTemplateName");
        /// <summary>
        /// The long property name is what callers use, while the shorter string passed is the key
        /// Language.Get receives.
        /// </summary>
        public static string QualetoTemplateCreate_TemplateNameEmpty_Instructive => Language.Get("EnterTemplateNameAndTryAgain");
        public static string QualetoTemplateCreate_TemplateExists => Language.Get();
        public static string SpecifyOutputMask => Language.Get();
        public static string ScreenLayout => Language.Get();
        public static string EnabledCaption => Language.Get();
        public static string DisabledCaption => Language.Get();
        /// <summary>
        /// Create, Configure, Association and Workflow each pass a key ending in Caption.
        /// </summary>
        public static string Create => Language.Get("CreateCaption");
        public static string Configure => Language.Get("ConfigureCaption");
        public static string Association => Language.Get("AssociationCaption");
        public static string Workflow => Language.Get("WorkflowCaption");
        public static string Delete => Language.Get();
        public static string DestinationExists => Language.Get("DestinationExistsCaption");
        public static string Username => Language.Get("User");
        public static string Password => Language.Get();
        public static string Folder => Language.Get();
        public static string NetworkDestinationNote => Language.Get();
        public static string UploadFilesInBackground => Language.Get("UploadInBackground");
        public static string BraravikEnginePerformance => Language.Get("BraravikEnginePerformanceCaption");
        /// <summary>
        /// Low, Medium and High each pass a key ending in PerformanceCaption rather than their bare
        /// names.
        /// </summary>
        public static string Low => Language.Get("LowPerformanceCaption");
        public static string Medium => Language.Get("MediumPerformanceCaption");
        public static string High => Language.Get("HighPerformanceCaption");
    }
}
