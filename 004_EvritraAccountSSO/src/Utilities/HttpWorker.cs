/*
 * Sends one synchronous HTTP request through HttpWebRequest and returns the trimmed response body
 * as a string. Request builds the request and encodes the payload as UTF-8. It hands the bytes to
 * SetContent, which must write them before GetResponse is called. It then reads the response and
 * disposes of both the response and its reader.
 */
using System;
using System.IO;
using System.Net;
using Evritra.Account.SSO.Interfaces;

namespace Evritra.Account.SSO.Utilities
{
    internal class HttpWorker : IHttpWorker
    {
        /// <summary>
        /// In milliseconds; 20000 is 20 seconds, applied to each request.
        /// </summary>
        public int Timeout { get; set; } = 20000;

        public string Request(string url, string method, string contentType, string payload)
        {
            // A null url or method returns an empty string without contacting the server; a
            // malformed url still throws from the Uri constructor.
            if( (url == null) || (method == null) )
                return string.Empty;

            HttpWebRequest req = WebRequest.CreateHttp(new Uri(url));
            req.Timeout = Timeout;
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            req.Method = method;

            if (!string.IsNullOrWhiteSpace(contentType))
            {
                req.ContentType = contentType;
            }

            // A null payload means no body; an empty payload gives a zero-length array, which
            // SetContent also treats as no body.
            byte[] content = (payload != null) ? System.Text.Encoding.UTF8.GetBytes(payload) : null;

            WebResponse resp = null;
            StreamReader sr = null;

            try
            {
                SetContent(content, req);
                // HttpWebRequest throws WebException for error status codes and timeouts; nothing
                // here catches it, so it reaches the caller.
                resp = req.GetResponse();
                if (resp == null)
                    return string.Empty;

                sr = new StreamReader(resp.GetResponseStream());
                var result = sr.ReadToEnd().Trim();
                return result;
            }
            finally
            {
                resp?.Dispose();
                sr?.Dispose();
            }
        }

        void SetContent(byte[] content, HttpWebRequest req)
        {

            Stream reqStream = null;

            try
            {
                // ContentLength has to be set before the request stream is opened.
                if (content != null && content.Length > 0)
                {
                    req.ContentLength = content.Length;
                    reqStream = req.GetRequestStream();
                    reqStream.Write(content, 0, content.Length);
                }
                else
                {
                    //content not provided, just return without the RequestBody
                    return;
                }
            }
            catch
            { }
            finally
            {
                reqStream?.Dispose();
            }

        }
    }
}
