/*
 * Holds the header of a scan log: machine details, version strings, network interfaces and the
 * start and end times. The times are kept as DateTimeOffset values hidden from JSON. String proxy
 * properties write them as "startDate" and "endDate" through FormatDate and parse them back when
 * read, so both directions go through the proxies.
 */
using NormeVik.Core.Constants;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public sealed class ScanLogSummaryHeader
    {
        [JsonIgnore]
        public DateTimeOffset StartDate { get; set; }

        [JsonProperty(PropertyName = "startDate")]
        public string XmlStartDateDoNotUSe
        {
            get
            {
                return FormatDate(StartDate);
            }
            set
            {
                // Blank or whitespace input is skipped, which leaves StartDate at its default,
                // MinValue. FormatDate turns MinValue back into an empty string, so an empty value
                // round-trips.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    // DateTimeOffset.Parse throws on text it cannot read, so malformed JSON input
                    // fails here.
                    StartDate = DateTimeOffset.Parse(value);
                }
            }
        }

        [JsonIgnore]
        public DateTimeOffset EndDate { get; set; }

        [JsonProperty(PropertyName = "endDate")]
        public string XmlEndDateDoNotUSe
        {
            get
            {
                return FormatDate(EndDate);
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    EndDate = DateTimeOffset.Parse(value);
                }
            }
        }

        [JsonProperty(PropertyName = "machineModel")]
        public string MachineModel { get; set; }
        [JsonProperty(PropertyName = "serialNumber")]
        public string SerialNumber { get; set; }
        [JsonProperty(PropertyName = "biosVersion")]
        public string BiosVersion { get; set; }

        [JsonProperty(PropertyName = "cliVersion")]
        public string CliVersion { get; set; }

        [JsonProperty(PropertyName = "pluginVersion")]
        public string PluginVersion { get; set; }

        [JsonProperty(PropertyName = "productName")]
        public string ProductName { get; set; }

        private string FormatDate(DateTimeOffset dateTime)
        {
            string formatedDateTime = string.Empty;
            // MinValue stands for an unset date and is written out as an empty string.
            if (dateTime != DateTimeOffset.MinValue)
            {
                // The value is converted to UTC before formatting, so 14:00 at +02:00 becomes
                // 12:00. With the default format it gets a trailing Z.
                formatedDateTime = dateTime.UtcDateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            }
            return formatedDateTime;
        }

        /// <summary>
        /// Not serialized itself. Changing it changes the output of both date fields.
        /// </summary>
        [JsonIgnore]
        public string DateTimeFormat { get; set; } = MapperConstants.ISO_8601_DATE_FORMAT_ZERO_TIMEZONE;

        [JsonProperty(PropertyName = "networkInterfaces")]
        public List<NetworkInterfaceEntry> NetworkInterfaces { get; set; } = new List<NetworkInterfaceEntry>();
    }
}
