// Stand-in for the quality-statistics telemetry client (Evritra.QualityStats), which uploads events to the maker's
// telemetry cloud, not here. As the core library's TelemetryLogger stand-in: each event is written to the log and
// counts as delivered, so nothing is ever left in the cache.
using System.Collections.Generic;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;

namespace Evritra.QualityStats
{
    public enum LogEventStatus { STATUS_OK = 0, STATUS_FAILED = 1 }

    public enum EventPriority { EventNormal = 0, EventHigh = 1 }

    public class EvritraQualityStats
    {
        private readonly string _appName;
        private readonly string _version;

        public EvritraQualityStats(string appName, string version, string cachePath, string appId, object proxy, bool debug)
        {
            _appName = appName;
            _version = version;
        }

        public bool DoesCacheContainData() => false;

        public bool FlushCache() => true;

        public LogEventStatus LogEventWaited(string eventName, Dictionary<string, string> data, object tags, object context, EventPriority priority)
        {
            Logger.Trace($"QualityStats {_appName} {_version} {eventName} ({priority}): {JsonConvert.SerializeObject(data)}");
            return LogEventStatus.STATUS_OK;
        }
    }
}
