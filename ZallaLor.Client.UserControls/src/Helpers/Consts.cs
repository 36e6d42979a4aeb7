namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Keys of the texts the application resources hold (src/Resources/Messages.xaml).
    /// </summary>
    public static class Consts
    {
        public const string Signing = "IDS_Signing";
        public const string OpenFileLocked = "IDS_Open_File_Locked";
        public const string OpenFileError = "IDS_Open_File_Error";
        public const string OpenAllSupportedT = "IDS_Open_All_Supported";
        public const string OpenFiles = "IDS_Open_Files";
    }
}
