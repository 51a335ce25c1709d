using System;
using GarneVel.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace Evritra.VantageService.Utilities.Addin
{
    /// <summary>
    /// Base of every addin entry. The host calls HandleContract for each request. A request on
    /// contract GarneVel.EventHub is an event delivery: the command names the event (the On*
    /// method without "On", e.g. SchedulerEvent, SessionChange, CustomEvents) and the payload is
    /// the event arguments' JSON; it is handed to that On* method. Any other request goes to
    /// HandleRequest.
    /// </summary>
    public abstract class AddinBase : IAddin
    {
        public const string EventContract = "GarneVel.EventHub";

        public abstract string Name { get; }

        public abstract Response HandleRequest(Request req, Action<Response> progressCallback);

        public Response HandleContract(Action<Response> progressCallback, Request req)
        {
            if (AddinEnvironment.AddinName == null)
            {
                AddinEnvironment.Setup(Name);
            }

            IdleTimer.Begin();
            try
            {
                return req.Contract == EventContract ? HandleEvent(req) : HandleRequest(req, progressCallback);
            }
            finally
            {
                IdleTimer.End();
            }
        }

        private Response HandleEvent(Request req)
        {
            switch (req.Command)
            {
                case "SchedulerEvent": OnSchedulerEvent(Serialization<ScheduleEventArgs>.FromJson(req.Payload)); break;
                case "SessionChange": OnSessionChange(Serialization<SessionChangeEventArgs>.FromJson(req.Payload)); break;
                case "CustomEvents": OnCustomEvents(Serialization<Event>.FromJson(req.Payload)); break;
                case "AppxDeploymentEvent": OnAppxDeploymentEvent(Serialization<AppxDeploymentEventArgs>.FromJson(req.Payload)); break;
                case "RegistryChange": OnRegistryChange(Serialization<RegistryChangeEventArgs>.FromJson(req.Payload)); break;
                case "ProcMonEvent": OnProcMonEvent(Serialization<ProcessMonitorEventArgs>.FromJson(req.Payload)); break;
                case "DeviceChange": OnDeviceChange(Serialization<DeviceChangeEventArgs>.FromJson(req.Payload)); break;
                case "NetworkChange": OnNetworkChange(Serialization<NetworkChangeEventArgs>.FromJson(req.Payload)); break;
                case "PowerEvent": OnPowerEvent(Serialization<PowerEventArgs>.FromJson(req.Payload)); break;
                case "WlanEvent": OnWlanEvent(Serialization<WlanEventArgs>.FromJson(req.Payload)); break;
                case "Exiting": OnExiting(); break;
                default:
                    return new Response { ErrorCode = 404, ErrorDesc = $"{req.Contract}-{req.Command} is not supported", Type = ResponseType.Response };
            }

            return new Response { ErrorCode = 0, Type = ResponseType.Response };
        }

        public virtual void OnSchedulerEvent(ScheduleEventArgs eventArgs)
        {
        }

        public virtual void OnSessionChange(SessionChangeEventArgs eventArgs)
        {
        }

        public virtual void OnCustomEvents(Event e)
        {
        }

        public virtual void OnAppxDeploymentEvent(AppxDeploymentEventArgs eventArgs)
        {
        }

        public virtual void OnRegistryChange(RegistryChangeEventArgs eventArgs)
        {
        }

        public virtual void OnProcMonEvent(ProcessMonitorEventArgs eventArgs)
        {
        }

        public virtual void OnDeviceChange(DeviceChangeEventArgs eventArgs)
        {
        }

        public virtual void OnNetworkChange(NetworkChangeEventArgs eventArgs)
        {
        }

        public virtual void OnPowerEvent(PowerEventArgs eventArgs)
        {
        }

        public virtual void OnWlanEvent(WlanEventArgs eventArgs)
        {
        }

        public virtual void OnExiting()
        {
        }
    }
}
