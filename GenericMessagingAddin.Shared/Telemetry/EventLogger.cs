using System;
using System.Threading.Tasks;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.TelemetryClient;
using Microsoft.Win32;

namespace GenericMessagingAddin.Shared.Telemetry
{
    /// <summary>
    /// Sends the messaging addin's events through the telemetry client, only when the user consented to metrics
    /// (HKCU Software\Evritra\Metrics, value com.evritra.companion = "1", read once).
    /// </summary>
    public class EventLogger
    {
        private const string TelemetryProductName = "GenericMessagingAddin";
        private static readonly Lazy<EventLogger> Instance = new Lazy<EventLogger>(() => new EventLogger());

        private readonly TelemetryLogger _telemetryLogger;
        private readonly bool _isAllowCollectMetrics;

        private EventLogger()
        {
            var version = typeof(EventLogger).Assembly.GetName().Version?.ToString() ?? "0.0.0.0";
            _telemetryLogger = new TelemetryLogger(TelemetryProductName, version, "YOUR_TELEMETRY_APP_ID");
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Evritra\Metrics"))
            {
                _isAllowCollectMetrics = key?.GetValue("com.evritra.companion") as string == "1";
            }
        }

        public static EventLogger GetInstance()
        {
            return Instance.Value;
        }

        public async Task Log(MessagingEvent evt)
        {
            if (evt == null || !_isAllowCollectMetrics)
            {
                Logger.Info($"EventLogger: {evt?.EventName} not sent (no consent or no event).");
                return;
            }

            try
            {
                if (!await _telemetryLogger.LogEvent(evt.EventName, evt.EData).ConfigureAwait(false))
                {
                    Logger.Info($"EventLogger: {evt.EventName} was NOT logged");
                }
            }
            catch (Exception ex)
            {
                Logger.Error("EventLogger: Exception while logging a telemetry event. Msg: " + ex.Message);
            }
        }

        public void LogBatchMetrics(BatchMetricsEventPayload payload)
        {
            if (payload?.EventData == null)
            {
                return;
            }

            foreach (var item in payload.EventData)
            {
                Log(new MessagingEvent(item.EventName, item.EData)).Wait();
            }
        }
    }
}
