/*
 * Constants shared by the metrics code: setting keys, a storage name, date and time format
 * strings, the default telemetry host and queue IDs.
 */
namespace Features.Metrics.Models
{
    class Const
    {
        internal const string MetricsEnabled = "MetricsEnabled";
        internal const string ReportErrorEnabled = "ReportErrorEnabled";
        internal const string UserIdentifierKey = "UserIdentifier";
        internal const string MetricsStorage = "MetricsFeature";

        /// <summary>
        /// HH is the 24-hour clock, and zzz appends the UTC offset as +hh:mm after the seconds.
        /// </summary>
        internal const string LudpDateTimeFormat = "yyyy-MM-ddTHH:mm:sszzz";
        internal const string DateFormat = "yyyy-MM-dd";
        internal const string TimeFormat = "HH:mm:ss";
        internal const string DefaultHost = "https://telemetry.example/PCJson";

        internal const int GTAMetricsQueueID = 1;
        internal const int ShellMetricsQueueID = 1;
    }
}
