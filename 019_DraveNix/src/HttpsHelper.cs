/*
 * Keeps one shared RestSharp client that sends blocking HTTP requests to a server chosen when the
 * client is built. GetInstance creates the single instance on first use. Its constructor picks the
 * base URL through GetServerUrl and installs the message handler from MockHelper.
 * SetAuthorizationToken puts a JWT authenticator on the shared client, so it applies to every
 * later request. The three send methods build a RestRequest, execute it and wait for the result.
 */
using Evritra.VantageService.Utilities;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;

namespace DraveNix
{
    public class HttpsHelper
    {
        /// <summary>
        /// Assigned once in the constructor. All request methods are instance methods, so it is
        /// already set whenever they can be called.
        /// </summary>
        private static RestClient _client = null;
        /// <summary>
        /// Cache for ServerUrl; an empty value means it has not been resolved yet.
        /// </summary>
        private static string _serverUrl = string.Empty;
        private static HttpsHelper _instance = null;
        private HttpsHelper()
        {
            // MaxTimeout is in milliseconds, so the configured response timeout is read as
            // seconds; a setting of 30 gives 30000.
            var options = new RestClientOptions
            {
                MaxTimeout = AddinConstants.Get.ResponseTimeOut * 1000,
                BaseUrl = new Uri(GetServerUrl()),
                ConfigureMessageHandler = _ => MockHelper.GetMessageHandler()
            };

            _client = new RestClient(options);
        }

        public string ServerUrl
        {
            get
            {
                // Resolved separately from the constructor, so the first read of this property
                // probes the remote config file a second time.
                if(string.IsNullOrEmpty(_serverUrl))
                {
                    _serverUrl = GetServerUrl();
                }
                return _serverUrl;
            }
        }
        
        public static HttpsHelper GetInstance()
        {
            if(_instance == null)
            {
                _instance = new HttpsHelper();
            }

            return _instance;
        }

        public string GetServerUrl()
        {
            // IsProduction opens a remote file on every call, so each call here does network I/O
            // and writes a log line.
            if (IsProduction())
            {
                LogUtil.Logger.Info("Return production server URL");
                return AddinConstants.Get.ProductionServerUrl;
            }
            else
            {
                LogUtil.Logger.Info("Return none production server URL");
                 return AddinConstants.Get.TestServerUrl;
            }
        }

        public void SetAuthorizationToken(string token)
        {
            // Replaces any earlier authenticator; every later request from the shared client
            // carries this token as a bearer header.
            _client.Authenticator = new JwtAuthenticator(token);
        }

        public RestResponse SendRequestWithJsonBody(string uri, Method method, object jsonBody)
        {
            var restRequest = new RestRequest(uri, method);

            // A null body sends the request with no content.
            if (jsonBody != null)
            {
                restRequest.AddJsonBody(jsonBody);
            }
             
            var task = _client.ExecuteAsync(restRequest);
            // Blocks the caller until the request completes or times out; transport failures are
            // reported in the returned response.
            return task.Result;
        }

        public RestResponse SendRequestWithHeader(string uri, Method method, Dictionary<string, string> headers = null)
        {
            var restRequest = new RestRequest(uri, method);
            if (headers != null)
            {
                restRequest.AddHeaders(headers);
            }

            var task = _client.ExecuteAsync(restRequest);

            return task.Result;
        }

        public RestResponse DownloadData(string uri, Method method, Dictionary<string, string> querys = null)
        {
            var restRequest = new RestRequest(uri, method);

            if (querys != null)
            {
                // Each pair becomes a URL query parameter; a null dictionary adds none.
                foreach (var data in querys)
                {
                    restRequest.AddQueryParameter(data.Key, data.Value);
                }
            }

            // Blocks like .Result, but an exception would be rethrown directly rather than wrapped
            // in an AggregateException.
            RestResponse response = _client.ExecuteAsync(restRequest).GetAwaiter().GetResult();

            return response;
        }

        private bool IsProduction()
        {
            // Defaults to production. Only a successful open of the config file switches to the
            // test server, so any network error or missing file yields true.
            bool value = true;

            string url = "https://downloads.example/SmartLock/config.json";
            System.IO.Stream stream = null;
            try
            {
                using (var client = new System.Net.WebClient())
                {
                    stream = client.OpenRead(url);
                    // Reached only if OpenRead did not throw.
                    value = false;
                }
            }
            catch (Exception)
            {
                //nop
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

            return value;
        }

    }
}
