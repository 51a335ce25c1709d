/*
 * Scan-log form of a test result, together with the ScanLogMessage struct that holds its messages.
 * The copy constructor takes the base fields from a TestResult but starts with an empty message
 * list, so the source's messages are not carried over. The start date is kept as a DateTimeOffset
 * that JSON ignores. It travels through a string that is formatted in UTC with DateTimeFormat and
 * parsed from any text DateTimeOffset.Parse accepts.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The test information summary.
    /// </summary>
    [JsonObject]
    public sealed class ScanLogTestResult : BaseTestResult
    {
        /// <summary>
        /// This format affects only output; reading the "startDate" text does not use it.
        /// </summary>
        [JsonIgnore]
        public string DateTimeFormat { get; set; } = "yyyy-MM-dd'T'HH:mm:ss'Z'";

        [JsonProperty("messages")]
        public List<ScanLogMessage> Messages { get; set; } = new List<ScanLogMessage>();

        public ScanLogTestResult()
        {
        }

        public ScanLogTestResult(TestResult testResult)
        {
            Description = testResult.Description;
            Id = testResult.Id;
            EllappsedMilliseconds = testResult.EllappsedMilliseconds;
            ModuleName = testResult.ModuleName;
            PercentageComplete = testResult.PercentageComplete;
            Messages = new List<ScanLogMessage>();
            Result = testResult.Result;
        }

        [JsonProperty("duration")]
        public string Duration
        {
            get;
            set;
        }

        [JsonIgnore]
        public System.DateTimeOffset StartDate
        {
            get;
            set;
        }

        [JsonProperty("startDate")]
        public string XmlStartDateDoNotUSe
        {
            get
            {
                string str = string.Empty;
                // A StartDate left at MinValue is written as an empty string.
                if (this.StartDate != System.DateTimeOffset.MinValue)
                {
                    str = this.StartDate.UtcDateTime.ToString(this.DateTimeFormat, CultureInfo.InvariantCulture);
                }

                return str;
            }

            set
            {
                // Empty or whitespace input leaves StartDate unchanged.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    this.StartDate = System.DateTimeOffset.Parse(value);
                }
            }
        }
    }

    /// <summary>
    /// The test result message.
    /// </summary>
    public struct ScanLogMessage
    {
        /// <summary>
        /// The JsonProperty attribute lets Json.NET assign these private setters during
        /// deserialization, while other code can set them only through the constructor.
        /// </summary>
        [JsonProperty("type")]
        public MessageType Type { get; private set; }

        [JsonProperty("value")]
        public string Value { get; private set; }


        public ScanLogMessage(MessageType type, string value)
        {
            Type = type;
            Value = value;
        }
    }
}
