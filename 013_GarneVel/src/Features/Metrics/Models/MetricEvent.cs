/*
 * Immutable description of one metric to send: name, data, command name, enforcement flag and
 * optional app ID, all set only through the constructor.
 */
using Evritra.VantageService.Utilities.SerializeUtil;

namespace Features.Metrics.Models
{
    public class MetricEvent : Serialization<MetricEvent>
    {
        /// <summary>
        /// Defaults to a plain LogEvent, not enforced, with a null AppID. Shell sends read
        /// IsEnforced while GTA sends read CommandName, so the two must be set consistently by the
        /// caller.
        /// </summary>
        public MetricEvent(string eventName, object eventData, string commandName = GTACommand.LogEvent, bool isEnforced = false, string appId = null)
        {
            AppID = appId;
            EventName = eventName;
            EventData = eventData;
            CommandName = commandName;
            IsEnforced = isEnforced;
        }

        public string CommandName { get; }
        public string EventName { get; }
        public string AppID { get; }
        public bool IsEnforced { get; }
        public object EventData { get; }

    }
}
