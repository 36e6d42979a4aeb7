/*
 * Plain data holder for a server's address, port, timeout and SSL flag.
 */
namespace ZallaLor.Client.Settings
{
    public class JsonServerSettings
    {
        public string ServerAddress { get; set; }
        public int ServerPort { get; set; }
        public int Timeout { get; set; }
        public bool UseSsl { get; set; }
    }
}
