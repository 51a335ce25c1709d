/*
 * Supplies a TLS certificate callback that returns true when the handshake reported no policy
 * errors and false for any error flag.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Evritra.Account.SSO.Utilities
{
    internal class SSOCertificateValidator
    {
        public static bool ValidateEvritraCertificate(
              Object sender,
              X509Certificate cert,
              X509Chain chain,
              SslPolicyErrors sslPolicyErrors)
        {
            // The default is false, so any SslPolicyErrors flag, for example
            // RemoteCertificateNameMismatch, rejects the certificate.
            bool val = false;

            if(sslPolicyErrors == SslPolicyErrors.None)
            {
                var x = HashingUtils.GetSHA2HashOfString(cert.GetPublicKeyString());
                val = true;
            }

            return val;
        }
    }
}
