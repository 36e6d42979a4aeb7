// Stand-in for SecureBlackbox's SBCertValidator.TElX509CertificateValidator (SecureBlackbox is not served).
// Here Validate builds the certificate's chain with X509Chain: a valid chain is cvOk, a certificate issued
// by itself that only fails for its untrusted root is cvSelfSigned, anything else is cvInvalid with the
// chain's status flags as the reason.
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using SBX509;

namespace SBCertValidator
{
    public enum TSBCertificateValidity
    {
        cvOk,
        cvSelfSigned,
        cvInvalid,
        cvStorageError,
        cvChainUnvalidated
    }

    public class TElX509CertificateValidator
    {
        public bool CertificateExtensionsMandatory { get; set; }

        // When set, a certificate that is not yet valid or has expired is not refused for its dates.
        public bool NotYetActivePastValidity { get; set; }

        public void Validate(TElX509Certificate certificate, ref TSBCertificateValidity validity, ref int reason)
        {
            X509Certificate2 cert = certificate?.Certificate;
            if (cert == null)
            {
                validity = TSBCertificateValidity.cvStorageError;
                return;
            }

            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                if (NotYetActivePastValidity)
                {
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                }

                bool valid = chain.Build(cert);
                X509ChainStatusFlags flags = chain.ChainStatus.Aggregate(X509ChainStatusFlags.NoError, (all, s) => all | s.Status);
                reason = (int)flags;
                if (valid)
                {
                    validity = TSBCertificateValidity.cvOk;
                }
                else if (cert.SubjectName.RawData.SequenceEqual(cert.IssuerName.RawData)
                         && (flags & ~(X509ChainStatusFlags.UntrustedRoot | X509ChainStatusFlags.PartialChain)) == X509ChainStatusFlags.NoError)
                {
                    validity = TSBCertificateValidity.cvSelfSigned;
                }
                else
                {
                    validity = TSBCertificateValidity.cvInvalid;
                }
            }
        }
    }
}
