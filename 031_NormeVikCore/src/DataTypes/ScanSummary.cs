/*
 * A concrete, JSON-marked scan summary that adds no members to BaseScanSummary.
 */
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class ScanSummary : BaseScanSummary
    {
    }
}
