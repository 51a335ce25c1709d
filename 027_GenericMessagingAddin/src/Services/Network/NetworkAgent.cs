namespace GenericMessagingAddin.Services.Network
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// HTTP access for config, digest and campaign downloads. Available: some network interface is up;
    /// connected: one of them has a gateway (a route off the machine).
    /// </summary>
    public class NetworkAgent : INetworkAgent
    {
        private static readonly HttpClient Client = new HttpClient();

        public bool IsInternetAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public bool IsInternetConnected()
        {
            return IsInternetAvailable() && NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Any(n => n.GetIPProperties().GatewayAddresses.Any());
        }

        public async Task<string> GetHttpResponseAsStringAsync(Uri url)
        {
            using (var response = await Client.GetAsync(url).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        public async Task<Dictionary<string, IEnumerable<string>>> GetHttpResponseHeadersAsync(Uri url)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Head, url))
            using (var response = await Client.SendAsync(request).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => h.Value);
            }
        }

        public bool DownloadToFileAsync(Uri downloadUrl, string targetFileLocation, CancellationToken cancelToken)
        {
            using (var response = Client.GetAsync(downloadUrl, cancelToken).GetAwaiter().GetResult())
            {
                if (!response.IsSuccessStatusCode)
                {
                    LogUtil.Logger.Info($"NetworkAgent: download of {downloadUrl} answered {(int)response.StatusCode}.");
                    return false;
                }

                using (var file = File.Create(targetFileLocation))
                {
                    response.Content.CopyToAsync(file).GetAwaiter().GetResult();
                }

                return true;
            }
        }
    }
}
