/*
 * Records a service install or upgrade as a pair of "SrvUpgrade" events. SaveStartPoint saves a
 * start event as JSON in the settings under MetricsFeature and StartInstallationKey.
 * ConstructInstallationMetrics later reads that entry, deletes it and builds a matching end event.
 * The end event copies OriginVersion and StartTime from the start event, and both events get the
 * consent flag. Both methods set InstallationRun, which AppLaunchMetricsCreator reports on each
 * launch event.
 */
using Features.Metrics.Models;
using GarneVel.Dependency;
using GarneVel.Features.Metrics.Services;
using GarneVel.Features.Storage;
using Evritra.VantageService.Utilities;
using SerializeUtil = Evritra.VantageService.Utilities.SerializeUtil;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GarneVel.Features.Metrics.MetricEventCreator
{
    public sealed class SvcInstallationMetricsCreator
    {
        private const string StartInstallationKey = "StartInstallationKey";
        private const string InstallOrUpgradeEvent = "SrvUpgrade";

        public static bool InstallationRun { get; private set; }

        internal static MetricEvent[] ConstructInstallationMetrics(SvcInstallationStatus status, bool askForConsent, string message = "")
        {
            // The flag is set before the early returns, so it is true even when no start event was
            // stored.
            InstallationRun = true;
            var eventStr = SettingsAgent.GetValue("MetricsFeature", StartInstallationKey) as string;
            if (string.IsNullOrEmpty(eventStr))
            {
                return null;
            }

            MetricEvent ev;
            try
            {
                // The key is deleted before parsing, so a stored value that fails to parse is
                // discarded rather than retried on the next call.
                SettingsAgent.DeleteKey("MetricsFeature", StartInstallationKey);
                ev = SerializeUtil.Serialization<MetricEvent>.FromJson(eventStr);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("deserialize $" + eventStr + " error: $" + ex.Message);
                return null;
            }
            if (ev == null) return null;
            // The end event keeps its own EndTime but takes StartTime from the stored start event,
            // so the pair spans the whole installation.
            var endEvent = CreateEvent(status, message);
            ((dynamic)endEvent.EventData)["OriginVersion"] = ((dynamic)ev.EventData)["OriginVersion"];
            ((dynamic)endEvent.EventData)["StartTime"] = ((dynamic)ev.EventData)["StartTime"];
            ((dynamic)endEvent.EventData)["AskForReportError"] = askForConsent;
            ((dynamic)ev.EventData)["AskForReportError"] = askForConsent;

            return new[] { ev, endEvent };
        }

        internal static void SaveStartPoint(SvcInstallationStatus status, string message = "")
        {
            InstallationRun = true;
            var currentStart = SettingsAgent.GetValue("MetricsFeature", StartInstallationKey);
            // An existing start point is kept, so the first call wins until
            // ConstructInstallationMetrics consumes it.
            if (currentStart != null)
            {
                return;
            }
            var ev = CreateEvent(status, message);
            SettingsAgent.SetValue("MetricsFeature", StartInstallationKey, ev.ToJson());
        }

        internal static MetricEvent CreateEvent(SvcInstallationStatus status, string message = "")
        {
            var eventData = new Dictionary<string, object>
            {
                { "InstallStatus", status.ToString() },
                { "OriginVersion", DependencyAgent.InstalledSvcVer?.ToString() ?? "none" },
                { "TargetVersion", DependencyAgent.AppxSvcVer?.ToString() ?? DependencyAgent.GetAppxSvcVersion().ToString() },
                { "StartTime", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) },
                { "EndTime", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) },
                { "Message", message }
            };

            // Failure details are added only for Fail, and any null values are replaced with empty
            // strings.
            if (status == SvcInstallationStatus.Fail)
            {
                eventData["LastStep"] = DependencyAgent.LastStepName ?? string.Empty;
                eventData["ExceptionType"] = DependencyAgent.LastExceptionType ?? string.Empty;
                eventData["ExceptionStack"] = DependencyAgent.LastExceptionStack ?? string.Empty;
                eventData["ExceptionMessage"] = DependencyAgent.LastExceptionMessage ?? string.Empty;
            }

            return new MetricEvent(InstallOrUpgradeEvent, eventData, GTACommand.LogEvent);
        }
    }
}
