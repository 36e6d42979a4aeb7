/*
 * Holds a target folder path with an optional network credential and the action for files that
 * already exist there; the one-argument constructor leaves both unset.
 */
using System.Net;
using ZallaLor.Client.Settings.Enums;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class FileSystemInfo
    {
        public string FolderPath;

        public NetworkCredential Credential;

        public FileExistsAction FileExistsAction;

        public FileSystemInfo(string folderPath)
        {
            FolderPath = folderPath;
        }

        public FileSystemInfo(string folderPath, NetworkCredential credential, FileExistsAction fileExistsAction)
        {
            FolderPath = folderPath;
            Credential = credential;
            FileExistsAction = fileExistsAction;
        }
    }
}
