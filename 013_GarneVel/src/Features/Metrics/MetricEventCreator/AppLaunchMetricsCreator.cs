/*
 * Builds metric events for the stages of an app launch: launch, page reload, certificate pinning,
 * navigation start, shell ready and exit. Every stage except shell ready goes through CreateEvent,
 * which wraps the data in a "TaskActionV2" event tagged with task "AppLaunch" and the stage's step
 * name. Most durations are milliseconds elapsed since the start-up time held by VantageAPI. Each
 * CreateEvent call also stores its target URL in Utils.LastLaunchUrl, which
 * ContractPerformanceMetricsCreator later reads for the host and path. The shell-ready event
 * instead builds a complete LudpEvent package with app, device and user info.
 */
using Features.Metrics.Models;
using GarneVel.Features.Metrics.Helper;
using GarneVel.Features.Metrics.Services;
using GarneVel.Features.Metrics.Utilities;
using GarneVel.Features.Storage;
using GarneVel.InjectionObject;
using Evritra.VantageService.Utilities;
using System;
using System.Collections.Generic;



using DeviceInformation = Evritra.VantageService.Utilities.DeviceInformation;
namespace GarneVel.Features.Metrics.MetricEventCreator
{
    public sealed class AppLaunchMetricsCreator
    {
        private const string MetricEventName = "TaskActionV2";
        private const string AppLaunchTask = "AppLaunch";

        private const string AppLaunchStartStep = "AppLaunch";
        private const string PageReloadStep = "PageReload";
        private const string CertPinDoneStep = "CertPinDone";
        private const string NavigationStartStep = "NavigationStart";
        private const string AppExitStep = "AppExit";

        /// <summary>
        /// Counts navigation-start events for the whole process and is shared by every caller
        /// through the static field.
        /// </summary>
        private static int _reloadTimes = 0;

        public static MetricEvent CreateAppLaunchEvent()
        {
            // AppStartTime is subtracted from the current Unix time in milliseconds; with a start
            // of 1000 and a current time of 4500, the duration is 3500.
            var duration = DateTimeOffset.Now.ToUnixTimeMilliseconds() - VantageAPI.Instance.StartUpInfo.AppStartTime;
            return CreateEvent(AppLaunchStartStep, duration, null);
        }

        public static MetricEvent CreatePageReloadEvent(string targetUrl, string param)
        {
            // The optional param is wrapped as a Url property, while targetUrl is reported
            // separately as UriPath.
            var parameters = param == null ? null : new { Url = param };
            var duration = DateTimeOffset.Now.ToUnixTimeMilliseconds() - VantageAPI.Instance.StartUpInfo.AppStartTime;
            return CreateEvent(PageReloadStep, duration, targetUrl, parameters);
        }

        public static MetricEvent CreateCertPinDoneEvent(string targetUrl, double duration, bool certPinPassed)
        {
            var parameters = new { CertPinPassed = certPinPassed };
            return CreateEvent(CertPinDoneStep, duration, targetUrl, parameters);
        }

        public static MetricEvent CreateNavigationStartEvent(string targetUrl, bool offLine, string offLineReason)
        {
            var duration = DateTimeOffset.Now.ToUnixTimeMilliseconds() - VantageAPI.Instance.StartUpInfo.AppStartTime;
            // ReloadTimes uses a post-increment, so the first navigation reports 0 and the second
            // reports 1.
            var parameters = new Dictionary<string, object>
            {
                { "ReloadTimes", _reloadTimes++ },
                { "OffLine", offLine },
                { "OffLineReason", offLine ? offLineReason : string.Empty }
            };
            return CreateEvent(NavigationStartStep, duration, targetUrl, parameters);
        }

        public static MetricEvent CreateShellReadyEvent(string appId)
        {
            var shellReady = DeviceInformation.Device.Os.FirstRunDate.ToString("yyyy/MM/dd, HH:mm:ss");
            // These literal "null" strings are sent when the stored first-run setting is missing
            // or cannot be parsed as a date.
            var shellReadyForever = "null";
            var shellReadyDuration = "null";

            var vantageInstallDate = SettingsAgent.GetValue("VantageShell", "VantageFirstRun")?.ToString();
            if (!string.IsNullOrEmpty(vantageInstallDate) &&
                DateTime.TryParse(vantageInstallDate, out DateTime vantageInstallTime))
            {
                var elapsed = vantageInstallTime - DeviceInformation.Device.Os.FirstRunDate;
                shellReadyForever = vantageInstallTime.ToString("yyyy/MM/dd, HH:mm:ss");
                // Days are split as years of 365 and months of 30; an elapsed time of 400 days and
                // 5 hours gives 400/365=1, 35/30=1 and 35%30=5, so the result is
                // "01:01:05:05:00:00".
                shellReadyDuration = $"{elapsed.Days / 365:00}:{elapsed.Days % 365 / 30:00}:{elapsed.Days % 365 % 30:00}:{elapsed.Hours:00}:{elapsed.Minutes:00}:{elapsed.Seconds:00}";
            }

            var ludp = new LudpEvent()
            {
                SDKVersion = "1.0.0.0",
                AInfo = MetricPacker.GetAppInfo(appId),
                DInfo = MetricPacker.GetDeviceInfo(),
                UInfo = MetricsDeliveryService.Instance.MetricsEnabled ? MetricPacker.GetUserInfo() : new UserInfo(),
                Events = new List<EventData>()
                {
                    new EventData()
                    {
                        EventName = "AppLaunch-Shell",
                        Count = 1,
                        Priority = 1,
                        OccuranceDate = Utils.FormatLudpDateTime(DateTimeOffset.Now),
                        Data = new
                        {
                            SessionId = MetricsDeliveryService.Instance.AppSessionId,
                            ShellReady = shellReady,
                            ShellReadyForever = shellReadyForever,
                            ShellReadyDuration = shellReadyDuration
                        }
                    }
                }
            };

            // Unlike CreateEvent, this sends the whole package with the
            // LogEnforcedFullPackageEvent command, the true flag and the appId.
            return new MetricEvent("AppLaunch-Shell", ludp, GTACommand.LogEnforcedFullPackageEvent, true, appId);
        }

        public static MetricEvent CreateShellExitEvent(string targetUrl, string memoryUsage, double adjustedDuration)
        {
            var duration = DateTimeOffset.Now.ToUnixTimeMilliseconds() - VantageAPI.Instance.StartUpInfo.AppStartTime;
            var parameters = new Dictionary<string, object> { { "shellMemory", memoryUsage } };
            // This is the only caller that passes an adjusted duration; every other stage reports
            // 0.
            return CreateEvent(AppExitStep, duration, targetUrl, parameters, adjustedDuration);
        }

        private static MetricEvent CreateEvent(string step, double duration, string targetUrl, object param = null, double adjustedDuration = 0)
        {
            var eventData = new Dictionary<string, object>
            {
                { "UriPath", targetUrl ?? string.Empty },
                { "InstallationRun", SvcInstallationMetricsCreator.InstallationRun },
                { "TaskName", AppLaunchTask },
                { "TaskStepName", step },
                { "TotalDuration", Math.Round(duration, 2) },
                { "TaskParam", param }
            };
            // AdjustedDuration is always present in the data, so consumers see the same set of
            // keys for every step.
            eventData.Add("AdjustedDuration", adjustedDuration);

            // This is overwritten on every event, including with null from CreateAppLaunchEvent,
            // which clears the URL that contract metrics use for Host and UriPath.
            Utils.LastLaunchUrl = targetUrl;

            return new MetricEvent(MetricEventName, eventData, GTACommand.LogEvent);
        }
    }
}
