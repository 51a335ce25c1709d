using System;
using System.Threading.Tasks;
using GarneVel.Config;
using GarneVel.Dependency;
using GarneVel.Protocol.GenericTaskHandler;

namespace GarneVel.Protocol.Protocol
{
    /// <summary>
    /// Deep links: a URI of the app's protocol, e.g. evritra-vantage3:device-settings?shopbatteries=1,
    /// opens the page its path names in the web app, with its query. A link from a notification
    /// (notificationId in the query) is also reported to generic messaging.
    /// </summary>
    public sealed class ProtocolManager
    {
        private static readonly Lazy<ProtocolManager> Instance = new Lazy<ProtocolManager>(() => new ProtocolManager());

        private ProtocolManager() { }

        public static ProtocolManager GetInstance()
        {
            return Instance.Value;
        }

        public Task<bool> HandleProtocolAsync(VantageActivationArgs args)
        {
            LogUtil.Logger.Info($"HandleProtocolAsync: {args?.Uri}");
            GenericMessageHandler.GetInstance().HandleForegroundRequest(args);
            return DependencyAgent.HandleLaunchAsync(GetNavigationUrl(args?.Uri, ConfigAgent.RouteRoot));
        }

        /// <summary>
        /// The web app URL a deep link opens: its path and query under the route root. A link with
        /// no path gives the route root itself.
        /// </summary>
        public static string GetNavigationUrl(Uri uri, string routeRoot)
        {
            var page = uri?.AbsolutePath.Trim('/');
            if (string.IsNullOrEmpty(page) || string.IsNullOrEmpty(routeRoot))
            {
                return routeRoot;
            }

            return new Uri(new Uri(routeRoot), page + uri.Query).ToString();
        }
    }
}
