/*
 * Holds an installation record as ten string properties: status, origin and target versions, start
 * and end times, a message, the last step, and the exception's type, stack and message.
 */
using System.Runtime.CompilerServices;

namespace GarneVel.Features.Metrics.Models
{
    class SvcInstallationMetric
    {
        public string InstallStatus { get; set; }
        public string OriginVersion { get; set; }
        public string TargetVersion { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Message { get; set; }
        public string LastStep { get; set; }
        public string ExceptionType { get; set; }
        public string ExceptionStack { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
