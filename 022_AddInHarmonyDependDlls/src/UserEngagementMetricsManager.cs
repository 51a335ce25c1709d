/*
 * Wraps one telemetry logger and sends named user-interaction events, each with an
 * anonymous-object payload.
 */
using System;
using System.Reflection;
using Evritra.VantageService.Utilities.TelemetryClient;

namespace AddIn_Harmony_DependDlls
{
    public class UserEngagementMetricsManager
    {
        private readonly TelemetryLogger m_telemetryUserLogger;

        public UserEngagementMetricsManager()
        {
            var version = typeof(UserEngagementMetricsManager).Assembly?.GetName()?.Version?.ToString();
            m_telemetryUserLogger = new TelemetryLogger("IdeaKBDManagerAddin", version, "YOUR_TELEMETRY_APP_ID");
        }

        public void LogClickEvent(string strClickItem)
        {
            m_telemetryUserLogger.LogEvent("LogClickEvent", new { ClickItem = strClickItem });
        }

        public void LogOpenEvent()
        {
            // The empty anonymous object sends the event with no extra fields.
            m_telemetryUserLogger.LogEvent("LogOpenEvent", new { } );
        }

    }
}
