/*
 * Holds the text patterns for second-precision timestamps without time zone, and for date-only
 * values.
 */
namespace HeartbeatMetrics.Model.BatteryInformation
{
    internal static class Constants
    {
        internal static readonly string DateTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        internal static readonly string DateFormat = "yyyy-MM-dd";
    }
}
