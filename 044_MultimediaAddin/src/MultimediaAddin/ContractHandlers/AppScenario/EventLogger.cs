/*
 * Sends feature telemetry through one lazily created TelemetryLogger, tagged "MultimediaAddin"
 * with this assembly's version. Log builds a fixed-shape event from its arguments and reports the
 * outcome only to the local log.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.TelemetryClient;
using System;

namespace MultimediaAddin.ContractHandlers.AppScenario
{
    internal class EventLogger
    {
        private readonly TelemetryLogger _companionTelemetryLogger;
        /// <summary>
        /// Lazy&lt;T&gt; caches a constructor exception, so GetInstance returns null for every call
        /// after a failed construction.
        /// </summary>
        private static Lazy<EventLogger> _instance = new Lazy<EventLogger>(() => new EventLogger());
        static string _multimediaAddinversion;

        private EventLogger()
        {
            const string productFamilyEncryptionKey = "<telemetry-encryption-key>";

             _companionTelemetryLogger = new TelemetryLogger("MultimediaAddin", MultimediaVersion, productFamilyEncryptionKey);
        }

        public static EventLogger GetInstance()
        {
            try
            {
                return _instance.Value;
            }
            catch
            {
                LogUtil.Logger.Error("EventLogger  GetInstance null");
                return null;
            }
        }

        private static string MultimediaVersion
        {
            get
            {
                if (_multimediaAddinversion == null)
                    _multimediaAddinversion = typeof(EventLogger).Assembly?.GetName()?.Version?.ToString();
                return _multimediaAddinversion ?? "0.0.0.0";
            }
        }

        public void Log(string settingsName, string trigger, string settingValue)
        {
            try
            {
                // settingsName fills both FeatureName and ActionString; e.g. Log("DolbyMode",
                // "change", ...) sends FeatureName "DolbyMode", Name "change".
                var eventPayload = new
                {
                    FeatureName = settingsName,
                    Category = "event",
                    Name = trigger,
                    ActionString = settingsName,
                    ActionInt32 = 0,
                    ActionStringValue = "null",
                    ActionInt32Value = "0"
                };

                var result = _companionTelemetryLogger.LogEvent("TaskAction", eventPayload);
                if (!result.Result)
                {
                    LogUtil.Logger.Info("EventLogger: was NOT logged");
                }
                // Logged whether or not the event was accepted.
                LogUtil.Logger.Info("Send metrics");
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("EventLogger: Exception while logging a telemetry event: " + ex.Message);
            }
        }
    }
}
