using System;
using System.ComponentModel.Composition;
using GarneVel.Addin;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using IdeaKBDManagerAddin.Entry.Dispatcher;

namespace IdeaKBDManagerAddin.Entry
{
    /// <summary>
    /// Entry of the keyboard manager addin: requests go to RequestDispatcher, host events to
    /// EventDispatcher.
    /// </summary>
    [Export(typeof(IAddin))]
    public class AddinEntry : AddinBase
    {
        public override string Name => "IdeaKBDManagerAddin";

        public override Response HandleRequest(Request req, Action<Response> progressCallback)
        {
            return RequestDispatcher.HandleRequest(req, progressCallback);
        }

        public override void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {
            EventDispatcher.OnAppxDeploymentEvent(eventArgs);
        }

        public override void OnRegistryChange(RegistryChangeEventArgs eventArgs)
        {
            EventDispatcher.OnRegistryChange(eventArgs);
        }

        public override void OnProcMonEvent(ProcessMonitorEventArgs eventArgs)
        {
            EventDispatcher.OnProcMonEvent(eventArgs);
        }

        public override void OnCustomEvents(Event e)
        {
            EventDispatcher.OnCustomEvents(e);
        }

        public override void OnDeviceChange(DeviceChangeEventArgs eventArgs)
        {
            EventDispatcher.OnDeviceChange(eventArgs);
        }

        public override void OnNetworkChange(NetworkChangeEventArgs eventArgs)
        {
            EventDispatcher.OnNetworkChange(eventArgs);
        }

        public override void OnPowerEvent(PowerEventArgs eventArgs)
        {
            EventDispatcher.OnPowerEvent(eventArgs);
        }

        public override void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {
            EventDispatcher.OnSchedulerEvent(eventArgs);
        }

        public override void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
            EventDispatcher.OnSessionChange(eventArgs);
        }

        public override void OnWlanEvent(WlanEventArgs eventArgs)
        {
            EventDispatcher.OnWlanEvent(eventArgs);
        }
    }
}
