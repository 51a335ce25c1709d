using System.Collections.Generic;
using NormeVik.Core.Constants;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Contains maps of machine types to their schedule scan keys
    /// </summary>
    public static class ScheduleScanKeyMaps
    {
        /// <summary>
        /// Gets the machine type map for Hypothesis
        /// </summary>
        /// <returns><see cref="Dictionary{TKey, TValue}"/> of machine type id to schedule key</returns>
        public static Dictionary<string, string> GetScheduleScanKeyMaps() => new Dictionary<string, string>
        {
            {"Consumer", HypothesisConstants.CONSUMER_SCHEDULE_SCAN_KEY},
            {"Commercial", HypothesisConstants.COMMERCIAL_SCHEDULE_SCAN_KEY},
            {"Baiying", HypothesisConstants.BAIYING_SCHEDULE_SCAN_KEY},
        };
    }
}
