/*
 * Sends one HTTP request with HttpWebRequest and returns the response body text together with the
 * HttpWebResponse. The secure entry point adds a certificate callback that accepts the server only
 * when the SHA-256 of its public key, in Base64, matches a string passed to RegisterPublicKeys.
 * Error statuses that arrive with a response are returned like successes, so callers read the
 * status themselves.
 */
namespace RenlaVan.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Security;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading.Tasks;
    using Evritra.VantageService.Utilities;

    public class HttpRequestAgent : IHttpRequestAgent
    {
        public async Task<Tuple<string, System.Net.HttpWebResponse>> SendHttpRequestAsync(string method, Uri url, string body, Dictionary<string, string> headers, string userAgent)
        {
            return await SendHttpRequestAsync(method, url, body, headers, userAgent, false);
        }

        public async Task<Tuple<string, System.Net.HttpWebResponse>> SecureSendHttpRequestAsync(string method, Uri url, string body, Dictionary<string, string> headers, string userAgent)
        {
            return await SendHttpRequestAsync(method, url, body, headers, userAgent, true);
        }

        /// <summary>
        /// Shared by all secure requests on this instance; entries are only ever added, never
        /// removed.
        /// </summary>
        private readonly List<string> _publicKeyWhiteList = new List<string>();

        public void RegisterPublicKeys(IEnumerable<string> keys)
        {
            _publicKeyWhiteList.AddRange(keys);
        }

        /// <summary>
        /// certPin chooses whether PinPublicKeys decides on the server certificate; headers may be
        /// null.
        /// </summary>
        private async Task<Tuple<string, System.Net.HttpWebResponse>> SendHttpRequestAsync(string method, Uri url, string body, Dictionary<string, string> headers, string userAgent, bool certPin)
        {
            try
            {
                // Sets the process-wide ServicePointManager protocol to TLS 1.2 on every call,
                // which also affects other requests in the process.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                var req = System.Net.WebRequest.CreateHttp(url);
                req.ContentType = "application/json;charset=UTF-8";
                req.Method = method;

                if (certPin)
                {
                    req.ServerCertificateValidationCallback += PinPublicKeys;
                }

                if (!string.IsNullOrEmpty(userAgent))
                {
                    req.UserAgent = userAgent;
                }

                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        req.Headers.Add(header.Key, header.Value);
                    }
                }

                // No body is written for an empty string, so the request stream is opened only
                // when there is content.
                if (!string.IsNullOrEmpty(body))
                {
                    var bodyBytes = Encoding.UTF8.GetBytes(body);
                    await req.GetRequestStream().WriteAsync(bodyBytes, 0, bodyBytes.Length);
                }

                System.Net.HttpWebResponse response;
                try
                {
                    var webResponse = await req.GetResponseAsync();
                    response = (System.Net.HttpWebResponse)webResponse;
                }
                catch (System.Net.WebException ex)
                {
                    // HttpWebRequest throws WebException for error statuses such as 404 or 500;
                    // when a response came with it, that response is read like a normal one.
                    LogUtil.Logger.Info($"GetHttpResponseAsync: Exception while GetResponseAsync({url}). ErrMsg: {ex.Message}, Status: {ex.Status}");
                    if (ex.Response == null)
                    {
                        // With no response, for example after a name resolution or connection
                        // failure, the exception goes to the caller.
                        throw;
                    }

                    response = (System.Net.HttpWebResponse)ex.Response;
                }

                var rawResponseStream = response?.GetResponseStream();
                if (rawResponseStream == null)
                {
                    // A null body returned with the response lets callers fall back to the status
                    // code.
                    return new Tuple<string, System.Net.HttpWebResponse>(null, response);
                }

                string rawResponseData;
                using (var reader = new StreamReader(rawResponseStream))
                {
                    rawResponseData = await reader.ReadToEndAsync();
                }

                return new Tuple<string, System.Net.HttpWebResponse>(rawResponseData, response);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true only when the list is non-empty and one entry equals the computed hash
        /// ignoring case; an empty list rejects every server.
        /// </summary>
        private bool PinPublicKeys(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var isKeyValid = false;

            if (certificate != null)
            {
                // get certificate public key
                var encodedHashedKey = GetBase64EncodedSha256Hash(certificate.GetPublicKey());

                if (_publicKeyWhiteList != null && _publicKeyWhiteList.Any())
                {
                    isKeyValid = _publicKeyWhiteList.Any(pk => pk.Equals(encodedHashedKey, StringComparison.OrdinalIgnoreCase));
                }
            }

            LogUtil.Logger.Info($"PinPublicKeys valid: {isKeyValid}");
            return isKeyValid;
        }

        private string GetBase64EncodedSha256Hash(byte[] key)
        {
            // A 32-byte SHA-256 digest encodes to a 44-character Base64 string ending in one
            // equals sign.
            var hash = SHA256.Create().ComputeHash(key);

            return Convert.ToBase64String(hash);
        }
    }
}
