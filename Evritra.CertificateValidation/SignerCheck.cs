using System.Security.Cryptography.X509Certificates;

namespace Evritra.CertificateValidation
{
    /// <summary>
    /// A signer is accepted when its certificate chains to a root this machine trusts and the
    /// certificate was issued to the publisher.
    /// </summary>
    internal static class SignerCheck
    {
        internal const string Publisher = "Evritra";

        internal static bool IsPublisherCertificate(X509Certificate2 cert)
        {
            if (cert == null)
                return false;
            if (cert.GetNameInfo(X509NameType.SimpleName, false)?.Contains(Publisher) != true && !cert.Subject.Contains("O=" + Publisher))
                return false;
            using (var chain = new X509Chain())
            {
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return chain.Build(cert);
            }
        }
    }
}
