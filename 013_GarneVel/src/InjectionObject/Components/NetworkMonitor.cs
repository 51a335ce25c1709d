/*
 * Relays network availability to script. The constructor subscribes to the service's
 * NetworkChanged event, and every change is re-dispatched as a "NetworkChanged" script event
 * carrying the service's string. IsInternetAccess reads the service's last known availability
 * rather than probing the network.
 */
using System.Runtime.InteropServices;
using GarneVel.Features.Network;
using GarneVel.InjectionObject.Components.Shared;

namespace GarneVel.InjectionObject.Components
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class NetworkMonitor : EventListener
    {
        private INetworkMonitorService _networkMonitorService;

        public NetworkMonitor(INetworkMonitorService networkMonitorService)
        {
            _networkMonitorService = networkMonitorService;
            // Subscribing here means events start flowing as soon as the object exists. The
            // handler stays attached to the service for as long as the service holds it.
            _networkMonitorService.NetworkChanged += OnNetworkChanged;
        }

        public bool IsInternetAccess()
        {
            return _networkMonitorService.LastNetworkAvailable;
        }

        private void OnNetworkChanged(object sender, string s)
        {
            DispatchEvent("NetworkChanged", s);
        }
    }
}
