using System;
using System.ComponentModel.Composition;
using GarneVel.Addin;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;

namespace DeviceSettingsSystemAddin.Entry
{
    /// <summary>
    /// The addin's entry: requests go to RequestDispatcher, host events to EventDispatcher.
    /// </summary>
    [Export(typeof(IAddin))]
    public class AddinEntry : AddinBase
    {
        public override string Name => "DeviceSettingsSystemAddin";

        public override Response HandleRequest(Request req, Action<Response> progressCallback)
        {
            return RequestDispatcher.HandleRequest(req, progressCallback);
        }

        public override void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {
            EventDispatcher.OnAppxDeploymentEvent(eventArgs);
        }

        public override void OnProcMonEvent(ProcessMonitorEventArgs eventArgs)
        {
            EventDispatcher.OnProcMonEvent(eventArgs);
        }

        public override void OnCustomEvents(Evritra.VantageService.Utilities.EventHub.EventArgs.Event e)
        {
            EventDispatcher.OnCustomEvents(e);
        }

        public override void OnPowerEvent(PowerEventArgs eventArgs)
        {
            EventDispatcher.OnPowerEvent(eventArgs);
        }

        public override void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
            EventDispatcher.OnSessionChange(eventArgs);
        }
    }
}
