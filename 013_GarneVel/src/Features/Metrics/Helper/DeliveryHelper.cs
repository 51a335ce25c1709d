/*
 * Extension methods that filter and send metric events. Every path first checks the global
 * MetricsSupported switch and drops null or empty input. It then drops the event unless it is
 * enforced or the delivery service reports metrics enabled. Shell sends pack the event through
 * MetricPacker, as a single payload or a merged one, and hand it to MetricsDeliveryService. GTA
 * sends pass the event unchanged to Utils.SendToGTADirectAsync.
 */
using Features.Metrics.Models;
using GarneVel;
using GarneVel.Features.Metrics;
using GarneVel.Features.Metrics.Helper;
using GarneVel.Features.Metrics.Services;
using GarneVel.Features.Metrics.Utilities;

namespace Features.Metrics.Helper
{
    public static class DeliveryHelper
    {
        public static void SendWithShell(this MetricEvent metricEvent)
        {
            if (!AppConfiguration.Instance.MetricsSupported)
            {
                return;
            }
            if (metricEvent == null) { return; }

            // Enforced events bypass the metrics opt-out; the send tag is "forcedly" for them and
            // null otherwise.
            if (!metricEvent.IsEnforced && !MetricsDeliveryService.Instance.MetricsEnabled) { return; }

            var ludpEvent = MetricPacker.CreateMetricsEvent(metricEvent);
            MetricsDeliveryService.Instance.SendAsync(ludpEvent, metricEvent.IsEnforced ? "forcedly" : null);
        }

        public static void SendWithShell(this MetricEvent[] metricEventArray, bool enforced = false)
        {
            if (!AppConfiguration.Instance.MetricsSupported)
            {
                return;
            }
            if (metricEventArray == null || metricEventArray.Length == 0) { return; }

            // Enforcement here comes from the parameter, not from each event's IsEnforced, and the
            // non-enforced tag is string.Empty rather than null.
            if (!enforced && !MetricsDeliveryService.Instance.MetricsEnabled) { return; }

            var ludpEvent = MetricPacker.CreateMergedMetricsEvent(metricEventArray);
            MetricsDeliveryService.Instance.SendAsync(ludpEvent, enforced ? "forcedly" : string.Empty);
        }

        public static void SendWithGTA(this MetricEvent metricEvent)
        {
            if (!AppConfiguration.Instance.MetricsSupported)
            {
                return;
            }
            if (metricEvent == null) { return; }


            // Enforcement is decided by command name alone: LogEnforcedEvent and
            // LogEnforcedFullPackageEvent pass with metrics disabled, and IsEnforced is not
            // consulted.
            if ((!string.Equals(metricEvent.CommandName, GTACommand.LogEnforcedEvent) && !string.Equals(metricEvent.CommandName, GTACommand.LogEnforcedFullPackageEvent)) && !MetricsDeliveryService.Instance.MetricsEnabled) { return; }
            Utils.SendToGTADirectAsync(metricEvent);
        }
    }
}
