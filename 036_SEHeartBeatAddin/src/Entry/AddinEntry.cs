using System;
using System.ComponentModel.Composition;
using GarneVel.Addin;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using SEHeartBeatAddin.Entry.Dispatcher;
using Evritra.VantageService.Utilities.EventHub.EventArgs;

namespace SEHeartBeatAddin.Entry
{
    /// <summary>
    /// This is the main entry class for the addin, the class needs to derived from the AddinBase abstract class
    /// </summary>
    [Export(typeof(IAddin))]
    // ReSharper disable once UnusedMember.Global
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    public class AddinEntry : AddinBase
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
    {

        /// <summary>
        /// This is the name of the plugin
        /// </summary>
        public override string Name => "SEHeartBeatAddin";

        /// <summary>
        /// This is the default entry for each request
        /// </summary>
        /// <param name="req"></param>
        /// <param name="progressCallback"></param>
        /// <returns></returns>
        public override Response HandleRequest(Request req, Action<Response> progressCallback)
        {
            // All routing and error handling happens in RequestDispatcher; this class only
            // forwards calls.
            return RequestDispatcher.HandleRequest(req, progressCallback);
        }

        /// <summary>
        /// Any event about the win10 app deployment
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {
            // Every event hook forwards to EventDispatcher, whose handlers are empty, so events
            // have no effect in this add-in.
            EventDispatcher.OnAppxDeploymentEvent(eventArgs);
        }
        /// <summary>
        /// Any event about the registry
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnRegistryChange(RegistryChangeEventArgs eventArgs)
        {
            EventDispatcher.OnRegistryChange(eventArgs);
        }
        /// <summary>
        /// Any event about a process
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnProcMonEvent(ProcessMonitorEventArgs eventArgs)
        {
            EventDispatcher.OnProcMonEvent(eventArgs);
        }
        /// <summary>
        /// Any custom events triggered by any plugin in the service
        /// </summary>
        /// <param name="e"></param>
        public override void OnCustomEvents(Event e)
        {
            EventDispatcher.OnCustomEvents(e);
        }
        /// <summary>
        /// Any device connection related change event
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnDeviceChange(DeviceChangeEventArgs eventArgs)
        {
            EventDispatcher.OnDeviceChange(eventArgs);
        }
        /// <summary>
        /// Any event about the network connection
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnNetworkChange(NetworkChangeEventArgs eventArgs)
        {
            EventDispatcher.OnNetworkChange(eventArgs);
        }
        /// <summary>
        /// Any event about the power level change
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnPowerEvent(PowerEventArgs eventArgs)
        {
            EventDispatcher.OnPowerEvent(eventArgs);
        }
        /// <summary>
        /// Any event triggered by the existing scheduler
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {
            EventDispatcher.OnSchedulerEvent(eventArgs);
        }
        /// <summary>
        /// Any event about the user login/logoff session
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
            EventDispatcher.OnSessionChange(eventArgs);
        }
        /// <summary>
        /// Any event about the wifi connection
        /// </summary>
        /// <param name="eventArgs"></param>
        public override void OnWlanEvent(WlanEventArgs eventArgs)
        {
            EventDispatcher.OnWlanEvent(eventArgs);
        }
    }
}
