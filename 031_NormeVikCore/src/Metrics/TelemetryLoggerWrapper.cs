/*
 * Adapts the telemetry library's logger to ITelemetryLoggerWrapper. The constructor creates one
 * logger with a fixed app name, the add-in version and the app key. LogEvent passes each call
 * through unchanged.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.TelemetryClient;
using NormeVik.Core.Utils;

namespace NormeVik.Core.Metrics
{
    public class TelemetryLoggerWrapper : ITelemetryLoggerWrapper
    {
        /// <summary>
        /// Read once, when the type is first used. EventFactory also copies it into each generic
        /// event's general info.
        /// </summary>
        public static readonly string AppVersion = AddinInfoUtils.GetAddinVersion();

        private const string _appName = "NormeVik";
        private const string _appKey = "YOUR_APP_KEY";

        private readonly TelemetryLogger _telemetryClient;

        public TelemetryLoggerWrapper()
        {
            // Logs the name and version, not the key.
            LogUtil.Logger.Info($"Create TelemetryLogger with: appName = {_appName}, AppVersion = {AppVersion}");

            this._telemetryClient = new TelemetryLogger(_appName, AppVersion, _appKey);

            LogUtil.Logger.Info("Create TelemetryLogger is successful!");
        }

        public void LogEvent(string eventName, object eData)
        {
            this._telemetryClient.LogEvent(eventName, eData);
        }
    }
}
