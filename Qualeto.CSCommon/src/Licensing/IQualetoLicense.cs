using Qualeto.CSCommon.Licensing;
using Ubunye.Licensing.Types;

namespace Qualeto.CSCommon.Interfaces
{
    /// <summary>
    /// The product licence as the client holds it (registered in the container as QualetoLicense): the
    /// licence read from the licence file, the concurrent-licence login details the main view sets before Login,
    /// and the licence holder it reads.
    /// </summary>
    public interface IQualetoLicense
    {
        License License { get; }

        string Username { get; set; }

        string Password { get; set; }

        string LicenseHolderObjectId { get; set; }

        string WebServerUrl { get; set; }

        LicenseHolderDto LicenseHolder { get; }

        bool Login();
    }
}
