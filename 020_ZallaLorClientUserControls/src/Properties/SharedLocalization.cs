namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Texts the client's dialogs share, read by name from Properties/Resources.resx like <see cref="Language"/>.
    /// </summary>
    public static class SharedLocalization
    {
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
    }
}
