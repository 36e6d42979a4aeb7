// Stand-in for Ubunye.Licensing.Client.UnbufferedLicenseManagerClient (the licensing SDK is not served).
// Here Shutdown has nothing to close: the stand-in keeps no connection open between portal calls (each
// PortalApi call makes its own HttpClient).
namespace Ubunye.Licensing.Client
{
    public static class UnbufferedLicenseManagerClient
    {
        public static void Shutdown()
        {
        }
    }
}
