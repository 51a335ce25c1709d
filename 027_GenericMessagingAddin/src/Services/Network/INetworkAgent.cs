using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace GenericMessagingAddin.Services.Network
{
    public interface INetworkAgent
    {
        /// <summary>
        /// Availability and connectivity are separate queries, so callers choose the condition they
        /// need.
        /// </summary>
        bool IsInternetAvailable();

        bool IsInternetConnected();

        Task<string> GetHttpResponseAsStringAsync(Uri url);

        /// <summary>
        /// Each header name maps to all of its values, because an HTTP header may repeat.
        /// </summary>
        Task<Dictionary<string, IEnumerable<string>>> GetHttpResponseHeadersAsync(Uri url);

        /// <summary>
        /// Downloads a file from the given address.
        /// </summary>
        /// <param name="downloadUrl">The source to the download file.</param>
        /// <param name="targetFileLocation">The target file to download</param>
        /// <param name="cancelToken">The cancel token to cancel the current operation.</param>
        /// <returns></returns>
        bool DownloadToFileAsync(Uri downloadUrl, string targetFileLocation, CancellationToken cancelToken);
    }
}
