/*
 * Exposes a read-only IsCloud flag and a settable Closing flag.
 */
namespace ZallaLor.Client.UserControls.Interfaces
{
    public interface ISessionManager
    {
        bool IsCloud { get; }

        bool Closing { get; set; }
    }
}
