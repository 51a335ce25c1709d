/*
 * Posts string content to a URI with a new HttpClient per call and returns the response body with
 * the numeric status code. Failures inside the request, including missing internet consent, are
 * logged and returned as an empty body with status -1.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;
using Evritra.VantageService.Utilities;
using GarneVel.Utilities;

namespace GarneVel.Features.Metrics.Utilities
{
    internal class WebRequestAgent : IWebRequestAgent
    {
        public async Task<Tuple<string, int>> PostAsync(Uri url, StringContent content, CancellationToken cancellationToken)
        {
            // This check sits outside the try, so the exception reaches the caller instead of
            // becoming status -1.
            if (url == null || string.IsNullOrWhiteSpace(url.AbsolutePath))
            {
                throw new ArgumentNullException($"PostAsync requires valid Uri {url}");
            }

            string responseText = string.Empty;
            int statusCode = -1;

            try
            {
                if(!CtaTagDetector.UserAgreeInternet)
                {
                    throw new Exception("Not Allowed to connect to internet!");
                }

                using (var client = new HttpClient())
                {
                    using(var response = await client.PostAsync(url, content, cancellationToken))
                    {
                        statusCode = (int)response.StatusCode;
                        // The body is read only for 2xx replies; other statuses return their code
                        // with an empty body.
                        if(response.IsSuccessStatusCode)
                        {
                            // We parse the body somewhere else
                            responseText = await response.Content.ReadAsStringAsync();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("Metrics:WebRequestAgent: : PostAsync exception " +e.Message);
                responseText=string.Empty;
            }

            return new Tuple<string, int>(responseText, statusCode);
        }
    }
}
