using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Evritra.Account.SSO.Utilities
{
    /// <summary>
    /// Singleton that picks a certificate check per request host. Hosts without a registered
    /// callback fall back to the default policy result.
    /// </summary>
    internal class CertificateValidator
    {
        /// <summary>
        /// Keyed by the exact RequestUri.Host string. Registering the same host again replaces the
        /// earlier callback.
        /// </summary>
        IDictionary<string, RemoteCertificateValidationCallback> validationMap =
                    new Dictionary<string, RemoteCertificateValidationCallback>();

        private CertificateValidator() { }

        private static readonly CertificateValidator instance = new CertificateValidator();
        public static CertificateValidator Instance
        {
            get { return instance; }
        }

        public void EnableCertificateCheck()
        {
        }

        /// <summary>
        /// The host must match RequestUri.Host exactly, with no scheme or port, or the lookup in
        /// ValidateServerCertificate will miss it.
        /// </summary>
        public void AddEvritraHost(string host)
        {
            validationMap[host] = SSOCertificateValidator.ValidateEvritraCertificate;
        }


        /// <summary>
        /// The certificate validation callback.
        /// </summary>
        /// <param name="sender">Object invoking the callback.</param>
        /// <param name="cert">Certificate to be validated.</param>
        /// <param name="chain">Cert Chain.</param>
        /// <param name="sslPolicyErrors">SSL Policy Errors.</param>
        /// <returns>True if considered successful.</returns>
        private bool ValidateServerCertificate(
              object sender,
              X509Certificate cert, //the one used
              X509Chain chain, //all certs in the middle, including root CA cert
              SslPolicyErrors sslPolicyErrors)
        {
            //The minimum requirement to allow this certificate is that it was issued by a authority we trust.
            //If this is a self-signed certificate, chain.ChainElements.Count would be 1, and policy check fails.  
            var httpWebRequest = sender as HttpWebRequest;
            // Only an HttpWebRequest sender carries a host to look up, so any other sender is
            // rejected.
            if (httpWebRequest != null)
            {
                var host = httpWebRequest.RequestUri.Host;

                // A registered host's callback alone decides the result; the default policy check
                // below is not applied to it.
                if (validationMap.TryGetValue(host, out RemoteCertificateValidationCallback validation))
                {
                    return validation(sender, cert, chain, sslPolicyErrors);
                }

                // An unregistered host passes only when the platform reports no policy errors at
                // all.
                if( sslPolicyErrors == SslPolicyErrors.None)
                    return true;

                return false;
            }

            return false;
        }
    }
}
