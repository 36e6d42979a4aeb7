namespace ZallaLor.Client.Ui.Common.Settings
{
    /// <summary>
    /// Names of the elements and attributes in the user preferences file.
    /// </summary>
    public static class XmlConstants
    {
        public const string RootElementName = "userpreferences";
        public const string LicensePortalElementName = "licenseportal";
        public const string WidthAttributeName = "width";
        public const string HeightAttributeName = "height";
        public const string TopAttributeName = "top";
        public const string LeftAttributeName = "left";
        public const string WindowingState = "windowstate";
    }
}
