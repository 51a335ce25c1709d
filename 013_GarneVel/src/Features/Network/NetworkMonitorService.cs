/*
 * Tracks whether the app may reach the network. The private constructor hooks the platform's
 * network status change event and records a first reading. Each change is re-checked, with one
 * more try after three seconds if the first check says no access. The result is stored in
 * LastNetworkAvailable and NetworkChanged is raised with "available" or "unavailable".
 */
using System;
using System.Threading.Tasks;
using GarneVel.Utilities;
using Windows.Networking.Connectivity;
using Evritra.VantageService.Utilities;

namespace GarneVel.Features.Network
{
    public sealed class NetworkMonitorService : INetworkMonitorService
    {
        public static NetworkMonitorService Instance { get; set; } = new NetworkMonitorService();
        private readonly IConnectivityDetector _connectivityDetector = new ConnectivityDetector();

        public event EventHandler<string> NetworkChanged;

        public bool LastNetworkAvailable { get; internal set; }

        private NetworkMonitorService()
        {
            NetworkInformation.NetworkStatusChanged += OnNetworkStateChange;

            LastNetworkAvailable = IsInternetAccess();
        }

        private bool IsInternetAccess()
        {
            // Consent is checked first, so without it access reads false and the detector is never
            // asked; a change handled then waits three seconds and still reports "unavailable".
            if (!CtaTagDetector.UserAgreeInternet)
            {
                LogUtil.Logger.Info("IsInternetAccess: False. User not agree to use internet.");
                return false;
            }

            var internetAccess = _connectivityDetector.IsNetworkAvailable();

            LogUtil.Logger.Info($"IsInternetAccess: {internetAccess}");
            return internetAccess;
        }

        private async void OnNetworkStateChange(object sender)
        {
            var isAccess = IsInternetAccess();
            if (!isAccess)
            {
                await Task.Delay(System.TimeSpan.FromSeconds(3));
                isAccess = IsInternetAccess();
            }

            LastNetworkAvailable = isAccess;
            NetworkChanged?.Invoke(sender, isAccess ? "available" : "unavailable");
        }
    }
}
