/*
 * Performs certificate pinning for a URL. It opens an HTTPS request whose server validation
 * callback captures the server certificate and then rejects the connection. It hashes that
 * certificate's public key with SHA-256 and checks the Base64 hash against a built-in entry plus a
 * list fetched from online config. ValidateCertificate is the entry point: it returns true early
 * when pinning is unsupported, switched off or bypassed, and it records the time elapsed since app
 * start on every exit. The result is false when the user has not agreed to internet use, the
 * certificate cannot be fetched, or its hash is not listed.
 */
using Features.Metrics;
using GarneVel.Config;
using GarneVel.Features.Metrics.MetricEventCreator;
using GarneVel.Features.Network;
using GarneVel.Utilities;
using Evritra.VantageService.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.Web.Http;
using Windows.Web.Http.Filters;

namespace GarneVel.Utilities
{
    public class CertValidator
    {
        public async Task<bool> ValidateCertificate(string url, int timeout)
        {
            // The DisposeAction runs when the using block ends, so CertpinTime is stamped on every
            // return path, including the early returns.
            using (new DisposeAction(() =>
            {
                GarneVel.InjectionObject.VantageAPI.Instance.StartUpInfo.CertpinTime =
                    DateTimeOffset.Now.ToUnixTimeMilliseconds() -
                        GarneVel.InjectionObject.VantageAPI.Instance.StartUpInfo.AppStartTime;
            }))
            {
                // cert pin valid check
                if (!AppConfiguration.Instance.CertPinSupported)
                {
                    return true;
                }

                if (ConfigAgent.IsCertPingOff)
                {
                    return true;
                }

                if (CvHelper.IsBypassCertpin())
                {
                    return true;
                }

                // The && short-circuits, so no network request is made when UserAgreeInternet is
                // false, and the result is then false.
                return CtaTagDetector.UserAgreeInternet && await ValidateUrlSecurityAsync(url, timeout);
            }
        }

        private async Task<X509Certificate2> FetchCertAsync(string url, int timeout)
        {
            byte[] certBinary;
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }

            // Only https URLs pass this check; the Uri constructor also throws on malformed input.
            Uri httpsUri = new Uri(url);
            if (httpsUri.Scheme != Uri.UriSchemeHttps)
            {
                throw new Exception("SecureRequester: URI used is not expected.  Response: " + url);
            }

            certBinary = null;
            using (var certBox = new HttpBaseProtocolFilter())
            {
                // Bypassing the read cache makes the request reach the server, so the validation
                // event has a certificate to capture.
                certBox.CacheControl.ReadBehavior = HttpCacheReadBehavior.NoCache;

                certBox.ServerCustomValidationRequested += new Windows.Foundation.TypedEventHandler<HttpBaseProtocolFilter, HttpServerCustomValidationRequestedEventArgs>((
                    HttpBaseProtocolFilter sender, HttpServerCustomValidationRequestedEventArgs args) =>
                {
                    if (args.ServerCertificate != null)
                    {
                        certBinary = args.ServerCertificate.GetCertificateBlob().ToArray();
                    }
                    else
                    {
                        LogUtil.Logger.Warn("FetchCertAsync: ServerCertificate is null.");
                    }

                    // Rejecting after the capture aborts the connection. The request below then
                    // fails and its exception is only logged, because the certificate blob is all
                    // that is needed.
                    args.Reject();
                });

                using (HttpClient client = new HttpClient(certBox))
                {
                    try
                    {
                        // A timeout of -1 waits for the request to finish. Any other value lets
                        // WhenAny return after the timeout even if the handshake has not happened;
                        // certBinary is then still null and the exception below is thrown.
                        if (timeout == -1)
                        {
                            await client.GetStringAsync(new Uri(url)); 
                        }
                        else
                        {
                            Task httpReqTask = client.GetStringAsync(new Uri(url)).AsTask();
                            Task delayedTask = Task.Delay(timeout);

                            await Task.WhenAny(httpReqTask, delayedTask); 
                        }
                    }
                    catch (Exception exception)
                    {
                        LogUtil.Logger.Warn(exception.Message);
                    }
                }
            }

            if (certBinary == null)
            {
                throw new Exception("FetchCertAsync failed since certBinary is null");
            }

            return new X509Certificate2(certBinary);
        }

        private async Task<bool> CountTimeout(int timeout)
        {
            await Task.Delay(timeout);
            return true;
        }

        private string GetCertHashVal(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return string.Empty;
            }

            // The hash covers only the public key bytes, so a renewed certificate with the same
            // key still matches.
            byte[] spkiData = certificate.GetPublicKey();
            return Convert.ToBase64String(SHA256.Create().ComputeHash(spkiData));
        }

        /// <summary>
        /// Returns true without checking when the last known network state is offline, the URL is
        /// empty, or the URL is on the ignore list. Otherwise it returns true only when the fetched
        /// certificate's hash is listed, and false on any fetch or lookup exception.
        /// </summary>
        private async Task<bool> ValidateUrlSecurityAsync(string url, int timeout)
        {
            //No validation
            if (!NetworkMonitorService.Instance.LastNetworkAvailable || string.IsNullOrEmpty(url) || IsInIgnoreList(url))
            {
                return true;
            }

            bool result = false;

            try
            {
                X509Certificate2 cert = await FetchCertAsync(url, timeout).ConfigureAwait(true);
                var certHash = GetCertHashVal(cert);
                if ((await GetCertHashWhiteList()).Contains(certHash))
                {
                    result = true;
                    return result;
                }

                LogUtil.Logger.Info($"GetCertHashVal {certHash} not included in white list.");
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"ValidateUrlSecurityAsync error, show embedded resource:{e.Message}-{e.HResult}");
                return result;
            }

            return result;
        }

        private bool IsInIgnoreList(string url)
        {
            // Local loopback http and the app package schemes have no server certificate to pin.
            return url.StartsWith("http://127.0.0.1", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("ms-appx://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("ms-appx-web://", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Rebuilds the list on every call: the built-in hash first, then entries from the service
        /// value split on bracketed segments. For example, "[a]h1[b]h2" splits into "", "h1" and
        /// "h2"; the empty piece is dropped, giving h1 and h2. A failed fetch leaves only the
        /// built-in entry.
        /// </summary>
        private async Task<List<string>> GetCertHashWhiteList()
        {
            var resultList = new List<string>{
                    "JrVEce/KmyGFYGNvle3k1ptt4khJ8v3jpMJds5V+4io="
                };

            try
            {
                var resultFromService = await OnlineConfig.GetValue("VantageCertHash");
                if (!string.IsNullOrWhiteSpace(resultFromService))
                {
                    resultList.AddRange(Regex.Split(resultFromService, @"\[.*?\]").Where(s => !string.IsNullOrWhiteSpace(s)).Select(s => s.Trim()).ToArray());
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("Fetch certHash list from service failed." + ex.Message);
            }
            finally
            {
                LogUtil.Logger.Trace("CertHash list fetched." + resultList.Count().ToString());
            }

            return resultList;
        }
    }
}
