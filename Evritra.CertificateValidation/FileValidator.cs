using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Evritra.CertificateValidation
{
    /// <summary>Checks the Authenticode signature of a file (an executable, DLL, catalog or installer).</summary>
    public static class FileValidator
    {
        public static TrustStatus GetTrustStatus(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return TrustStatus.FileNotFound;
            X509Certificate signer;
            try
            {
                signer = X509Certificate.CreateFromSignedFile(filePath);
            }
            catch (Exception)
            {
                return TrustStatus.NotSigned;
            }
            if (signer == null)
                return TrustStatus.NotSigned;
            return SignerCheck.IsPublisherCertificate(new X509Certificate2(signer)) ? TrustStatus.Trusted : TrustStatus.NotTrusted;
        }

        /// <summary>
        /// The publisher's list of further signing thumbprints comes from its online service, which
        /// is not reachable here: nothing is added, so only the publisher's own certificate is
        /// accepted.
        /// </summary>
        public static void FetchAdditionalThumbPrint(string path)
        {
        }
    }
}
