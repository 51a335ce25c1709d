using System;
using System.Collections.Concurrent;
using Evritra.VantageService.Utilities.EventHub.EventArgs;

namespace SEHeartBeatAddin.Entry.Dispatcher
{
    /// <summary>
    /// Handling the vantage service events
    /// </summary>
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public static class EventDispatcher
    {
        /// <summary>
        /// Any custom events triggered by any plugin in the service
        /// </summary>
        /// <param name="event"></param>
        public static void OnCustomEvents(Evritra.VantageService.Utilities.EventHub.EventArgs.Event @event)
        {

        }

        /// <summary>
        /// Any event about the win10 app deployment
        /// </summary>
        /// <param name="eventArgs"></param>

        public static void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {

        }
        /// <summary>
        /// Any event about the registry
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void OnRegistryChange(RegistryChangeEventArgs eventArgs)
        {

        }
        /// <summary>
        /// Any event about the process
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void OnProcMonEvent(ProcessMonitorEventArgs eventArgs)
        {

        }
        /// <summary>
        /// Any device connection related change event
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void OnDeviceChange(DeviceChangeEventArgs eventArgs)
        {

        }
        /// <summary>
        /// Any event about the network connection
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void OnNetworkChange(NetworkChangeEventArgs eventArgs)
        {

        }
        /// <summary>
        /// Any event about the power level change
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void OnPowerEvent(PowerEventArgs eventArgs)
        {

        }
        /// <summary>
        /// Any event triggered by the exiting scheduler
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {

        }
        /// <summary>
        /// Any event about the user login/logoff session
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void OnSessionChange(SessionChangeEventArgs eventArgs)
        {

        }
        /// <summary>
        /// Any event about the wifi connection 
        /// </summary>
        /// <param name="eventArgs"></param>
        public static void OnWlanEvent(WlanEventArgs eventArgs)
        {

        }
    }
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
}
