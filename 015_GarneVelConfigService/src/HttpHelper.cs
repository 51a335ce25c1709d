using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using Evritra.VantageService.Utilities;

namespace GarneVel.ConfigService
{
    /// <summary>Downloads for the config service and its agent.</summary>
    public static class HttpHelper
    {
        /// <summary>
        /// Gets a document, sending the last ETag; returns null when the server answers that it has
        /// not changed or the request fails, and the new ETag otherwise.
        /// </summary>
        public static string GetXmlString(string url, ref string etag)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                if (!string.IsNullOrEmpty(etag))
                    request.Headers[HttpRequestHeader.IfNoneMatch] = etag;
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var content = reader.ReadToEnd();
                    etag = response.Headers[HttpResponseHeader.ETag];
                    return content;
                }
            }
            catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotModified)
            {
                LogUtil.Logger.Trace($"{url} not modified");
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Failed to get {url}: {e.Message}");
            }
            return null;
        }

        /// <summary>
        /// Downloads url to destination and keeps it only if its SHA-256 matches hash (hex, any
        /// case).
        /// </summary>
        public static bool Download(string url, string destination, string hash)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destination)));
                using (var client = new WebClient())
                {
                    client.DownloadFile(url, destination);
                }
                string actual;
                using (var sha256 = SHA256.Create())
                using (var stream = File.OpenRead(destination))
                {
                    actual = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);
                }
                if (actual.Equals(hash, StringComparison.OrdinalIgnoreCase))
                    return true;
                LogUtil.Logger.Warn($"Hash mismatch for {url}");
                File.Delete(destination);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn($"Failed to download {url}: {e.Message}");
            }
            return false;
        }
    }
}
