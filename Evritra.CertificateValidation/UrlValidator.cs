using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Evritra.CertificateValidation
{
    /// <summary>Checks the certificate that a web server presents for an https address.</summary>
    public static class UrlValidator
    {
        public static TrustStatusSSL GetWebUrlTrustStatus(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.Scheme != Uri.UriSchemeHttps)
                return TrustStatusSSL.NotTrusted;
            var result = TrustStatusSSL.NotTrusted;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "HEAD";
                request.Timeout = 10000;
                request.ServerCertificateValidationCallback = (sender, cert, chain, errors) =>
                {
                    if (errors == SslPolicyErrors.None && SignerCheck.IsPublisherCertificate(new X509Certificate2(cert)))
                        result = TrustStatusSSL.Trusted;
                    return true;
                };
                using (request.GetResponse()) { }
            }
            catch (WebException e) when (e.Response != null)
            {
                e.Response.Dispose();
            }
            catch (Exception)
            {
                return TrustStatusSSL.Error;
            }
            return result;
        }
    }
}
