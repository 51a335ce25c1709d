/*
 * Builds a "diagnostics" event for a failed WebView2 process. The failure kind becomes the
 * description, the exit code becomes the code and the reason goes into the stacktrace field. The
 * installed WebView2 runtime version is added in a nested context dictionary.
 */
using Features.Metrics.Models;
using Evritra.VantageService.Utilities;
using System.Collections.Generic;
using GarneVel.Utilities;
using GarneVel.InjectionObject;
using GarneVel.Features.Metrics.Services;
using GarneVel.Features.Metrics.Utilities;

namespace GarneVel.Features.Metrics.MetricEventCreator
{
    public class DiagnosticsMetricsCreator
    {
        private const string DiagnosticsEvent = "diagnostics";

        internal static MetricEvent ConstructWv2ProcessFailedMetrics(string failureKind, int exitCode, string reason)
        {
            var data = new Dictionary<string, object>
                {
                    { "module_id", "WebView2" },
                    { "task_id", "LoadWebContent" },
                    { "step_id", "ProcessFailed" },
                    { "description", failureKind },
                    { "code", exitCode },
                    { "stacktrace", reason },
                    { "context", new Dictionary<string, object>
                        {
                            { "wv_version", WebView2RuntimeDetector.GetWebView2RuntimeVersion() },
                        }
                    }
                };
            return new MetricEvent(DiagnosticsEvent, data, GTACommand.LogEvent);
        }
    }
}
