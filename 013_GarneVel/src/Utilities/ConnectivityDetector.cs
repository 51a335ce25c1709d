/*
 * Decides whether the machine has network access by scanning network interfaces for an adapter
 * that is up, not virtual, and has moved IPv4 traffic. It falls back to the Windows Network List
 * Manager only when no such adapter exists.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Interop;
using Evritra.VantageService.Utilities;

namespace GarneVel.Utilities
{
    public sealed class ConnectivityDetector() : IConnectivityDetector
    {
        public bool IsNetworkAvailable()
        {
            try
            {
                var hasPhysicalAdapter = false;
                // Skips interfaces that are not up, loopback or tunnel types, any whose name or
                // description contains "virtual" in any case, and any whose description is the
                // loopback adapter.
                foreach (var device in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (device.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }

                    if (device.NetworkInterfaceType == NetworkInterfaceType.Loopback ||
                           device.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    {
                        continue;
                    }

                    if (device.Description.IndexOf(
                        "virtual",
                        System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                        device.Name.IndexOf(
                        "virtual",
                        System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                           device.Description.Equals("Microsoft Loopback Adapter",
                        System.StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    hasPhysicalAdapter = true;
                    var stats = device.GetIPv4Statistics();
                    // The first qualifying adapter with any bytes sent or received returns true;
                    // adapters with no traffic are passed over.
                    if ((stats.BytesReceived > 0) || (stats.BytesSent > 0))
                    {
                        LogUtil.Logger.Info(
                            $"IsNetworkAvailable: {device.Name}-{device.Description} is connected");
                        return true;
                    }

                    continue;
                }

                // The fallback runs only when no adapter qualified. If qualifying adapters exist
                // but none has traffic, the result is false without asking the manager.
                if (!hasPhysicalAdapter)
                {
                    var mgr = (Vanara.PInvoke.NetListMgr.INetworkListManager)(object)new Vanara.PInvoke.NetListMgr.NetworkListManager();
                    if (mgr.IsConnectedToInternet)
                    {
                        return true;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception, including one from the COM fallback, is logged and gives false.
                LogUtil.Logger.Error($"Exception while IsNetworkAvailable. ErrMsg: {e.Message}");
            }
            return false;
        }
    }
}
