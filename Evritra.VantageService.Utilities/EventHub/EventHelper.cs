using System;
using System.Globalization;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.EventHub.Subscription;
using Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs;
using Evritra.VantageService.Utilities.Messaging;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace Evritra.VantageService.Utilities.EventHub
{
    /// <summary>
    /// A component's calls to the service's event hub (contract GarneVel.EventHub): fire a custom
    /// event, subscribe to schedules and process starts. Each returns the service's ErrorCode
    /// (0 = done).
    /// </summary>
    public static class EventHelper
    {
        private const string Contract = "GarneVel.EventHub";
        public const string ScheduleEvent = "ScheduleEvent";
        public const string ProcessMonitorEvent = "ProcessMonitorEvent";

        public static int FireCustomEvent(Event e) => Send("FireCustomEvent", e.ToJson()).ErrorCode;

        public static int RegisterEvent(ScheduleSubArgs args) => Send("RegisterEvent", Subscription(ScheduleEvent, args.ToJson())).ErrorCode;

        public static int RegisterEvent(ProcessMonitorSubArgs args) => Send("RegisterEvent", Subscription(ProcessMonitorEvent, args.ToJson())).ErrorCode;

        public static int UnRegisterEvent(ProcessMonitorSubArgs args) => Send("UnRegisterEvent", Subscription(ProcessMonitorEvent, args.ToJson())).ErrorCode;

        public static int UnRegisterScheduleEvent(string taskName) => Send("UnRegisterScheduleEvent", taskName).ErrorCode;

        /// <summary>
        /// The next run of the named schedule; DateTime.MinValue when the service has none.
        /// </summary>
        public static DateTime GetNextRunTime(string scheduleName)
        {
            var response = Send("GetNextRunTime", scheduleName);
            return response.ErrorCode == 0 && DateTime.TryParse(response.Payload, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var time)
                ? time
                : DateTime.MinValue;
        }

        /// <summary>
        /// This component's subscriptions as the service holds them; empty when it has none.
        /// </summary>
        public static EventSubscription[] GetEventSubscription()
        {
            var response = Send("GetEventSubscription", null);
            return response.ErrorCode == 0 && !string.IsNullOrEmpty(response.Payload)
                ? Serialization<EventSubscription[]>.FromJson(response.Payload)
                : new EventSubscription[0];
        }

        private static string Subscription(string name, string argsJson) =>
            new EventSubscription { Name = name, SubscriptionArgsJson = argsJson }.ToJson();

        private static Response Send(string command, string payload) =>
            new RpcClientWrapper().SendRequest(Contract, command, payload);
    }
}
