using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.EventHub.EventArgs
{
    /// <summary>
    /// A custom event fired by a component (EventHelper.FireCustomEvent) and delivered to every
    /// addin's OnCustomEvents. EventArgs holds the event's own data, mostly JSON.
    /// </summary>
    public class Event : Serialization<Event>
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("eventArgs")]
        public string EventArgs { get; set; }
    }

    public class ScheduleEventArgs : Serialization<ScheduleEventArgs>
    {
        [JsonProperty("taskName")]
        public string TaskName { get; set; }
    }

    public enum SessionChangeTrigger
    {
        SessionLogon,
        SessionUnlock,
        Login,
    }

    public class SessionChangeEventArgs : Serialization<SessionChangeEventArgs>
    {
        [JsonProperty("trigger")]
        public SessionChangeTrigger Trigger { get; set; }
    }

    public enum AppxDeploymentTrigger
    {
        Installed,
        Uninstall,
    }

    public class AppxDeploymentEventArgs : Serialization<AppxDeploymentEventArgs>
    {
        [JsonProperty("trigger")]
        public AppxDeploymentTrigger Trigger { get; set; }

        [JsonProperty("appxPfn")]
        public string AppxPfn { get; set; }
    }

    public enum ProcMonitorTrigger
    {
        Start,
        End,
        Status,
    }

    public class ProcessMonitorEventArgs : Serialization<ProcessMonitorEventArgs>
    {
        [JsonProperty("trigger")]
        public ProcMonitorTrigger Trigger { get; set; }

        [JsonProperty("processFullPath")]
        public string ProcessFullPath { get; set; }

        [JsonProperty("pid")]
        public int? Pid { get; set; }

        [JsonProperty("appxPfn")]
        public string AppxPfn { get; set; }
    }

    public class RegistryChangeEventArgs : Serialization<RegistryChangeEventArgs>
    {
        [JsonProperty("keyPath")]
        public string KeyPath { get; set; }

        [JsonProperty("valueName")]
        public string ValueName { get; set; }

        [JsonProperty("newValue")]
        public string NewValue { get; set; }
    }

    public class DeviceChangeEventArgs : Serialization<DeviceChangeEventArgs>
    {
    }

    public class NetworkChangeEventArgs : Serialization<NetworkChangeEventArgs>
    {
    }

    public class PowerEventArgs : Serialization<PowerEventArgs>
    {
    }

    public class WlanEventArgs : Serialization<WlanEventArgs>
    {
    }
}
