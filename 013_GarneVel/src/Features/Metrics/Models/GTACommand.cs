/*
 * Command names a metric event can carry; SendWithGTA lets the two LogEnforced names through even
 * with metrics disabled.
 */
namespace Features.Metrics.Models
{
    class GTACommand
    {
        public const string LogEvent = "LogEvent";
        public const string LogEnforcedEvent = "LogEnforcedEvent";
        public const string LogEnforcedFullPackageEvent = "LogEnforcedFullPackageEvent";
        public const string LogPrioritizedEvent = "LogPrioritizedEvent";
    }
}
