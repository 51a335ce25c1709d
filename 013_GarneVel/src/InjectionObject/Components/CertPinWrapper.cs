/*
 * Exposes one COM-visible check that asks UrlValidator for a URL's SSL status and returns true
 * only when that status equals TrustStatusSSL.Trusted.
 */
using Evritra.CertificateValidation;
using Evritra.VantageService.Utilities;
using System.Runtime.InteropServices;

namespace GarneVel.InjectionObject.Components
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CertPinWrapper
    {
        public bool IsTrustedUrl(string url)
        {
            TrustStatusSSL result = UrlValidator.GetWebUrlTrustStatus(url);
            bool isTrusted = result == TrustStatusSSL.Trusted;
            // Only log untrusted url for security.
            if (result != TrustStatusSSL.Trusted)
            {
                // Any other status, including a validation error, is logged with its reason and
                // yields false.
                LogUtil.Logger.Warn($"Untrusted Url:{url} Reason:{result}");
            }
            return isTrusted;
        }
    }
}
