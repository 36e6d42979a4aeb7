/*
 * Pipe name shared by IpcClient when sending and IpcServer when listening.
 */
namespace ZallaLor.Client.Desktop
{
    public class ShellConstants
    {
        public const string PipeName = @"Global\{BBCBC821-78F5-430B-B8A0-6C35DD89F3F8}";
    }
}
