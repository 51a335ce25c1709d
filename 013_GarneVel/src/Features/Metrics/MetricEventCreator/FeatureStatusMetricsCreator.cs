/*
 * Wraps a feature name and its status string in a "FeatureStatus" event sent with the LogEvent
 * command.
 */
using Features.Metrics.Models;
using GarneVel.Features.Metrics.Services;
using Evritra.VantageService.Utilities;
using System.Collections.Generic;

namespace GarneVel.Features.Metrics.MetricEventCreator
{
    public sealed class FeatureStatusMetricsCreator
    {
        public static MetricEvent CreateFeatureStatusEvent(string feature, string status)
        {
            var eventData = new Dictionary<string, object>
            {
                { "FeatureName", feature },
                { "FeatureStatus", status }
            };
            return new MetricEvent("FeatureStatus", eventData, GTACommand.LogEvent);
        }
    }
}
