namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Captions of the client's controls, read by name from Properties/Resources.resx like <see cref="Language"/>.
    /// </summary>
    public static class ZallaLor_Resources
    {
        public static string Confirm => Language.Get();
        public static string ReloadFoldersToolTip => Language.Get();
        public static string ReloadFoldersCaption => Language.Get();
        public static string ImagesDirectoryPath => Language.Get();
        public static string ApplicationName => Language.Get();
        public static string Camera => Language.Get();
        public static string CameraSnapshotFilePrefixName => Language.Get();
        public static string SelectCamera => Language.Get();
    }
}
