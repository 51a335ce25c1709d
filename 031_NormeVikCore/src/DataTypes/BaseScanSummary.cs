/*
 * Summarizes a whole scan for JSON: the overall result, a final result code with its description,
 * and the scan date. ScanDate itself is ignored by the serializer and travels instead through a
 * string property that formats and parses it.
 */
using System;
using System.Globalization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class BaseScanSummary : Serialization<BaseScanSummary>
    {
        [JsonProperty("result")]
        public OverallResultType Result { get; set; }

        [JsonProperty("finalResultCode")]
        public string FinalResultCode { get; set; }

        [JsonProperty("finalResultCodeDescription")]
        public string FinalResultCodeDescription { get; set; }

        [JsonIgnore]
        public DateTimeOffset ScanDate { get; set; }

        [JsonProperty("ScanDate")]
        public string XmlStartDateDoNotUSe
        {
            get
            {
                // The 'T' and 'Z' are literals, so the text is true UTC only because the getter
                // converts to UtcDateTime first.
                string format = "yyyy-MM-dd'T'HH:mm:ss'Z'";
                string str = string.Empty;
                // An unset ScanDate (MinValue) is written as an empty string rather than a year-1
                // timestamp.
                if (ScanDate != DateTimeOffset.MinValue)
                {
                    str = ScanDate.UtcDateTime.ToString(format, CultureInfo.InvariantCulture);
                }

                return str;
            }

            set
            {
                // Blank or whitespace text leaves ScanDate unchanged. Any other text goes to
                // DateTimeOffset.Parse, which throws when the text cannot be parsed.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    ScanDate = DateTimeOffset.Parse(value);
                }
            }
        }
    }
}
