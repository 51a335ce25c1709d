/*
 * Provides one lazily created, process-wide logger that forwards UserEventObject instances to the
 * telemetry client, but only when the user has opted in through a registry value. The constructor
 * reads that consent once, so a later registry change is not seen by the existing instance. Log
 * blocks until the telemetry call finishes and turns every failure into a log line instead of an
 * exception.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.TelemetryClient;
using Microsoft.Win32;
using System;

namespace MultimediaAddin.MetricsHelper
{
    internal class EventLogger
    {
        /// <summary>
        /// Serialises the null check and construction inside Instance, so concurrent callers share
        /// a single instance.
        /// </summary>
        private static object g_lockObj = new object();
        private static EventLogger g_eventLogger;
        /// <summary>
        /// Read once in the constructor and never refreshed.
        /// </summary>
        private bool _isAllowCollectMetrics;
        private const string TelemetryProductName = "MultimediaAddin";
        private static string _multimediaAddinVersion;
        private readonly TelemetryLogger _companionTelemetryLogger;

        private EventLogger()
        {
            _companionTelemetryLogger = new TelemetryLogger(TelemetryProductName, MultimediaAddinVersion, "YOUR_TELEMETRY_APP_ID");
            _isAllowCollectMetrics = IsAllowCollectMetrics();
        }

        public static EventLogger Instance
        {
            get
            {
                lock (g_lockObj)
                {
                    if (g_eventLogger == null)
                    {
                        g_eventLogger = new EventLogger();
                    }
                    return g_eventLogger;
                }
            }
        }

        private static string MultimediaAddinVersion
        {
            get
            {
                if (_multimediaAddinVersion == null)
                {
                    _multimediaAddinVersion = typeof(MultimediaAddin.MetricsHelper.EventLogger).Assembly?.GetName()?.Version?.ToString();
                }
                return _multimediaAddinVersion ?? "0.0.0.0";
            }
        }

        private bool IsAllowCollectMetrics()
        {
            string metricsKey = @"Software\Evritra\Metrics";
            string companionMetricsValue = "com.evritra.companion";
            bool isAllow = false;

            // The key is opened under HKEY_CURRENT_USER. When the key is absent, OpenSubKey
            // returns null and consent stays false.
            using (RegistryKey metricsRegKey = Registry.CurrentUser.OpenSubKey(metricsKey))
            {
                if (metricsRegKey != null)
                {
                    // A missing value defaults to "0". A value stored as a non-string type makes
                    // the cast throw, and that exception leaves the constructor and the Instance
                    // getter.
                    string value = (string)metricsRegKey.GetValue(companionMetricsValue, "0");
                    metricsRegKey.Close();
                    // Only the exact string "1" enables metrics; "true" or " 1" do not.
                    if (value == "1")
                    {
                        isAllow = true;
                    }
                }
            }
            return isAllow;
        }

        public void Log(UserEventObject userEvent)
        {
            try
            {
                // A rejected event is logged as an error and dropped. An empty UserEventObject
                // fails here because of its blank name.
                if (!_isAllowCollectMetrics || userEvent == null || string.IsNullOrWhiteSpace(userEvent.EventName))
                {
                    LogUtil.Logger.Error($"EventLogger: Telemetry parameter invalid or not allowed. " +
                        $"Allow: {_isAllowCollectMetrics}, Event: {userEvent}, Name: {userEvent?.EventName}");
                    return;
                }

                // Result blocks the caller until the task completes. A faulted task throws an
                // AggregateException, which the catch logs. A false result is logged and not
                // retried.
                if (!_companionTelemetryLogger.LogEvent(userEvent.EventName, userEvent.EData).Result)
                {
                    LogUtil.Logger.Info($"EventLogger: {userEvent.EventName} was NOT logged");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("EventLogger: Exception while logging a telemetry event. Msg: " + ex.Message);
            }
        }
    }
}
