/*
 * Lists the origins a file can come from; IFileRepository.Add takes one when it registers a file.
 */
namespace ZallaLor.Client.UserControls.Helpers
{
    public enum FileSource
    {
        Shell,
        Desktop,
        Twain,
        Outlook,
        Dropped,
        PrintDriver,
        HotFolder,
        /// <summary>
        /// None is not first, so default(FileSource) is Shell.
        /// </summary>
        None,
        Open,
        Scan,
        ScanFlatbed,
        ExternalMemory,
        File,
        Scanned,
        SpooledImport,
        Devised,
        FileWatcher,
        Camera
    }
}
