/*
 * Builds the two telemetry event types from caller strings. Each string field is normalized so
 * that null, empty or whitespace-only input becomes null. The generic event also gets a
 * general-info block with a UTC round-trip timestamp, the OS version and the add-in version.
 */
using NormeVik.Core.Utils;
using System;

namespace NormeVik.Core.Metrics
{
    public static class EventFactory
    {
        public static GenericActionEvent CreateGenericActionEvent(string taskName, string type, string data)
        {
            return new GenericActionEvent
            {
                TaskName = FormatMetricStringField(taskName),
                Type = FormatMetricStringField(type),
                GeneralInfo = new GenericActionGeneralInfo
                {
                    CreationDate = DateTimeOffset.UtcNow.ToString("O"),
                    OsVersion = OsInfoUtils.GetOsVersion(),
                    AddinVersion = TelemetryLoggerWrapper.AppVersion
                },
                Data = FormatMetricStringField(data)
            };
        }

        /// <summary>
        /// The defaults "1" and "0" apply only when the arguments are omitted. A blank string
        /// passed explicitly still becomes null.
        /// </summary>
        public static TaskActionEvent CreateTaskActionEvent(string taskName, string taskResult, string taskCount = "1", string taskParm = null, string taskDuration = "0")
        {
            return new TaskActionEvent
            {   TaskName = FormatMetricStringField(taskName),
                TaskResult = FormatMetricStringField(taskResult), 
                TaskCount = FormatMetricStringField(taskCount),
                TaskParm = FormatMetricStringField(taskParm),
                TaskDuration = FormatMetricStringField(taskDuration)
            };
        }

        private static string FormatMetricStringField(string field)
        {
            // Whitespace-only input such as "  " becomes null; any other text is kept untrimmed.
            return string.IsNullOrWhiteSpace(field) ? null : field;
        }
    }
}
