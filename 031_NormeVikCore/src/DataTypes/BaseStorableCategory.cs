/*
 * Base record stored for each module category in a scan log: an id, the category's information, a
 * scan date and the localized items. Here the date format is a settable property that JSON
 * ignores, so the "scanDate" text follows whatever format the instance holds.
 */
using System;
using System.Globalization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class BaseStorableCategory : Serialization<BaseStorableCategory>
    {
        /// <summary>
        /// A changed format alters only the text that is written. The setter does not use it,
        /// because Parse ignores this format.
        /// </summary>
        [JsonIgnore]
        public string DateTimeFormat { get; set; } = "yyyy-MM-dd'T'HH:mm:ss'Z'";

        [JsonIgnore]
        public string DateFormat { get; set; } = "yyyy-MM-dd";

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("categoryInformation")]
        public CategoryInformation Information { get; set; }
        [JsonIgnore]
        public DateTimeOffset ScanDate { get; set; }

        [JsonProperty("scanDate")]
        public string XmlScanDateDoNotUSe
        {
            get
            {
                string str = string.Empty;
                // MinValue counts as unset and yields an empty string.
                if (ScanDate != DateTimeOffset.MinValue)
                {
                    str = ScanDate.UtcDateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                }

                return str;
            }

            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    ScanDate = DateTimeOffset.Parse(value);
                }
            }
        }

        [JsonProperty("localizedItems")]
        public LocalizedItem[] LocalizedItems{ get; set; }
    }
}
