/*
 * Abstracts logging one named telemetry event with an untyped data payload.
 */
namespace NormeVik.Core.Metrics
{
    public interface ITelemetryLoggerWrapper
    {
        void LogEvent(string eventName, object eData);
    }
}
