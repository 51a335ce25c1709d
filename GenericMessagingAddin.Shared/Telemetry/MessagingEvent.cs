using System.Collections.Generic;

namespace GenericMessagingAddin.Shared.Telemetry
{
    /// <summary>One telemetry event of the messaging addin: its name and its data.</summary>
    public class MessagingEvent
    {
        public MessagingEvent(string eventName, Dictionary<string, string> data)
        {
            EventName = eventName;
            EData = data;
        }

        public string EventName { get; }

        public Dictionary<string, string> EData { get; }
    }

    /// <summary>One event of a batch sent at once (the daily statistics).</summary>
    public class BatchMetricsEventItem
    {
        public int EventType { get; set; }

        public string EventName { get; set; }

        public string EventDate { get; set; }

        public Dictionary<string, string> EData { get; set; }
    }

    public class BatchMetricsEventPayload
    {
        public string AppKey { get; set; }

        public string AppName { get; set; }

        public string AppVersion { get; set; }

        public string EventDate { get; set; }

        public BatchMetricsEventItem[] EventData { get; set; }
    }
}
