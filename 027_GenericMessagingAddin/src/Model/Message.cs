/*
 * Models one message as read from JSON and derives sortable fields from its text fields. Setting
 * Priority runs ParsePriority, which turns a P-prefixed string into PriorityNumber; setting
 * DateLastUpdated or DisplayStartDate parses into LastUpdated or DisplayStart, with
 * DateTime.MinValue on failure. These derived fields carry JsonIgnore, so they live only in memory
 * and are rebuilt from the strings whenever a message is deserialized.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GenericMessagingAddin.Model
{
    public static class ExtensionMessage
    {
        /// <summary>
        /// Sets PriorityNumber from Priority, using Int32.MaxValue for anything it cannot read:
        /// "P3" gives 3, "p10" gives 10, while "P", "Px" and "High" all give Int32.MaxValue.
        /// </summary>
        public static void ParsePriority(this Message msg)
        {
            // Null or empty would make Priority[0] throw, so it returns early with the lowest
            // rank.
            if (string.IsNullOrEmpty(msg.Priority))
            {
                msg.PriorityNumber = Int32.MaxValue;
                return;
            }

            try
            {
                char header = msg.Priority[0];
                // Format P[n], n is integer
                switch (header)
                {
                    case 'P':
                    case 'p':
                        {
                            int priority;
                            // TryParse accepts surrounding whitespace and a sign, so "P -2" yields
                            // -2; a number past Int32 range, such as "P99999999999", fails and
                            // gives Int32.MaxValue.
                            if (!Int32.TryParse(msg.Priority.Substring(1), out priority))
                            {
                                msg.PriorityNumber = Int32.MaxValue;
                                return;
                            }

                            msg.PriorityNumber = priority;
                            return;
                        }
                    // Any other first character, such as the H of "High", is not treated as a
                    // priority code.
                    default:
                        msg.PriorityNumber = Int32.MaxValue;
                        return;
                }
            }
            catch (Exception e)
            {
                // Anything thrown inside the try is logged at Info level with the id and raw
                // priority, not rethrown, and the message still gets Int32.MaxValue.
                msg.PriorityNumber = Int32.MaxValue;
                Logger.Info("Parse Priority error. msg id: " + msg.Id + ", priority: " + msg.Priority + ", error: " + e.Message);
                return;
            }
        }
    }

    public class Message : Serialization<Message>
    {
        /// <summary>
        /// Typed as Guid, so a JSON Id that is not a valid GUID fails to read.
        /// </summary>
        [JsonProperty("Id")]
        public Guid Id { get; set; }

        [JsonProperty("Title")]
        public string Title { get; set; }

        [JsonProperty("LastModified")]
        public string LastModified { get; set; }

        [JsonProperty("Revision")]
        public string Revision { get; set; }

        /// <summary>
        /// The JSON reader sets properties only after construction, so a message whose JSON has no
        /// Priority keeps this default.
        /// </summary>
        public Message()
        {
            // A message without a priority ranks below every parsed one.
            PriorityNumber = Int32.MaxValue;
        }

        /// <summary>
        /// Starts null, so PriorityNumber stays Int32.MaxValue until Priority is set. Setting it
        /// to null again skips parsing.
        /// </summary>
        private String _priority = null;

        /// <summary>
        /// Reading JSON calls this setter, which is how PriorityNumber gets filled; there is no
        /// separate parse step.
        /// </summary>
        [JsonProperty("Priority")]
        public string Priority
        {
            get
            {
                return _priority;
            }

            set
            {
                // Parses only on a change. A new Message given null keeps PriorityNumber at
                // Int32.MaxValue.
                if (_priority != value)
                {
                    _priority = value;
                    // Runs after _priority is stored, since ParsePriority reads the new text back
                    // through the Priority getter.
                    ExtensionMessage.ParsePriority(this);
                }
            }
        }

        [JsonProperty("Category")]
        public string Category { get; set; }

        [JsonProperty("Association")]
        public string Association { get; set; }

        [JsonProperty("DateCreated")]
        public string DateCreated { get; set; }

        /// <summary>
        /// Backing text for DateLastUpdated; LastUpdated stays DateTime.MinValue, the DateTime
        /// default, until a value parses.
        /// </summary>
        private String _dateLastUpdated = null;

        [JsonProperty("DateLastUpdated")]
        public string DateLastUpdated
        {
            get
            {
                return _dateLastUpdated;
            }

            set
            {
                // Reparses only on change; TryParse follows the current culture, so the same
                // numeric date text can give different days under other regional settings.
                if (_dateLastUpdated != value)
                {
                    _dateLastUpdated = value;
                    DateTime date;
                    if (DateTime.TryParse(_dateLastUpdated, out date))
                    {
                        LastUpdated = date;
                    }
                    else
                    {
                        LastUpdated = DateTime.MinValue;
                    }
                }

                // Checked on every set, even an unchanged one, so null or empty text always leaves
                // LastUpdated at DateTime.MinValue.
                if (string.IsNullOrEmpty(_dateLastUpdated))
                {
                    LastUpdated = DateTime.MinValue;
                }
            }
        }

        [JsonProperty("FormatVersion")]
        public string FormatVersion { get; set; }

        [JsonProperty("RequestRequired")]
        public string RequestRequired { get; set; }

        [JsonProperty("MessageType")]
        public string MessageType { get; set; }

        [JsonProperty("Aumid")]
        public string AppUserModelId { get; set; }

        [JsonProperty("Pfn")]
        public string PackageFamilyName { get; set; }

        [JsonProperty("TemplateName")]
        public string TemplateName { get; set; }

        [JsonProperty("Timespan")]
        public string Timespan { get; set; }

        [JsonProperty("TemplateData")]
        public string TemplateData { get; set; }

        /// <summary>
        /// Both rule fields stay raw JToken, so any JSON shape is accepted and kept unparsed.
        /// </summary>
        [JsonProperty("CommonRules")]
        public JToken CommonRules { get; set; }

        [JsonProperty("SmartMessageRules")]
        public JToken SmartMessageRules { get; set; }

        private String _displayStartDate = null;

        [JsonProperty("DisplayStartDate")]
        public string DisplayStartDate
        {
            get
            {
                return _displayStartDate;
            }

            set
            {
                // Same scheme as DateLastUpdated, feeding DisplayStart instead.
                if (_displayStartDate != value)
                {
                    _displayStartDate = value;
                    DateTime date;
                    if (DateTime.TryParse(_displayStartDate, out date))
                    {
                        DisplayStart = date;
                    }
                    else
                    {
                        DisplayStart = DateTime.MinValue;
                    }
                }

                if (string.IsNullOrEmpty(_displayStartDate))
                {
                    DisplayStart = DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Unlike DisplayStartDate, the end date is kept only as text, with no parsed DateTime
        /// beside it.
        /// </summary>
        [JsonProperty("DisplayEndDate")]
        public string DisplayEndDate { get; set; }

        [JsonProperty("AudienceTest")]
        public bool AudienceTest { get; set; }

        [JsonProperty("Initiative")]
        public string Initiative { get; set; }

        /// <summary>
        /// SessionId and SourceType are neither read from nor written to JSON.
        /// </summary>
        [JsonIgnore]
        public string SessionId { get; set; }

        [JsonIgnore]
        public MessageSourceType SourceType { get; set; }

        /// <summary>
        /// Filled by ParsePriority; since it is not serialized, only Priority travels and the
        /// number is rebuilt on read.
        /// </summary>
        [JsonIgnore]
        public int PriorityNumber { get; set; }

        /// <summary>
        /// DateTime.MinValue when DisplayStartDate is missing or does not parse.
        /// </summary>
        [JsonIgnore]
        public DateTime DisplayStart { get; set; }

        [JsonIgnore]
        public DateTime LastUpdated { get; set; }
    }
}
