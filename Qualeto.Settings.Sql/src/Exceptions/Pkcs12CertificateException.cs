using Qualeto.CSCommon.Types.Exceptions;

namespace Qualeto.Settings.Sql.Exceptions
{
    /// <summary>
    /// Derived from MessageException. Defines an exception related to PKCS12 certificates.
    /// </summary>
    public class Pkcs12CertificateException : MessageException
    {
        public Pkcs12CertificateException(string message) : base(message)
        {
            SetMessage(message);
        }

    }
}
