/*
 * Stored per-module entry of a scan log, holding the converted scan response next to the category
 * information.
 */
using System;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class ScanLogStorableCategory : BaseStorableCategory
    {
        [JsonProperty("response")]
        public ScanLogResponse Response { get; set; } = new ScanLogResponse();

        public ScanLogStorableCategory()
        {
        }

        public ScanLogStorableCategory(string id, ScanLogResponse response, CategoryInformation information)
        {
            Id = id;
            // The scan date is stamped with local time at construction. The base class writes it
            // to JSON in UTC.
            ScanDate = DateTimeOffset.Now;
            Response = response;
            Information = information;
        }
    }
}
