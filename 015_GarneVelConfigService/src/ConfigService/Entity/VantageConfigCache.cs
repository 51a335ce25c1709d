/*
 * Persisted service state: the accepted config XML and its ETag, plus the subscription versions
 * and settings last resolved.
 */
using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class VantageConfigCache : Serialization<VantageConfigCache>
    {
        public Dictionary<string, string> Subscription { get; set; }

        public Dictionary<string, string> Settings { get; set; }

        public string ETag { get; set; }

        public string Cache { get; set; }
    }
}
