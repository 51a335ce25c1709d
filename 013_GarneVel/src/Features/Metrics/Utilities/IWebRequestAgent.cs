using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace GarneVel.Features.Metrics.Utilities
{
    /// <summary>
    /// For sendEvent api.
    /// </summary>
    interface IWebRequestAgent
    {
        /// <param name="url">resource uri</param>
        /// <param name="content">http content</param>
        /// <returns>Response body and Status code.</returns>
        Task<Tuple<string, int>> PostAsync(Uri url, StringContent content, CancellationToken cancellationToken);
    }
}
