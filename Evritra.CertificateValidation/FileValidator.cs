using System;
using System.IO;
using System.Security.Cryptography;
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
                signer = MonoAuthenticode.Available ? MonoAuthenticode.IntactSigner(filePath) : X509Certificate.CreateFromSignedFile(filePath);
            }
            catch (CryptographicException)
            {
                return TrustStatus.NotTrusted;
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
        /// Under Mono, its Authenticode reader also checks that the signed hash still matches the
        /// file (X509Certificate.CreateFromSignedFile only reads the signer).
        /// </summary>
        private static class MonoAuthenticode
        {
            private static readonly Type Deformatter = Type.GetType(
                "Mono.Security.Authenticode.AuthenticodeDeformatter, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");

            // Reasons it gives: 0 and 6 (signature intact, trust left to the caller), 1 not signed, 2 hash mismatch.
            private static readonly int[] Intact = { 0, 6 };

            internal static bool Available => Deformatter != null;

            internal static X509Certificate IntactSigner(string filePath)
            {
                var reader = Activator.CreateInstance(Deformatter, filePath);
                var certificate = Deformatter.GetProperty("SigningCertificate").GetValue(reader);
                if (certificate == null)
                    return null;
                if (Array.IndexOf(Intact, (int)Deformatter.GetProperty("Reason").GetValue(reader)) < 0)
                    throw new CryptographicException("The file changed after it was signed.");
                return new X509Certificate((byte[])certificate.GetType().GetProperty("RawData").GetValue(certificate));
            }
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
