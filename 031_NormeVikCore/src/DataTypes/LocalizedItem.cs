/*
 * One localized key/value pair, written to JSON as "key" and "value".
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Localized Item
    /// </summary>
    [JsonObject]
    public class LocalizedItem : Serialization<LocalizedItem>
    {
        /// <summary>
        /// Lets a deserializer create an empty instance and fill its properties afterwards.
        /// </summary>
        public LocalizedItem()
        {
        }

        /// <summary>
        /// Sets both properties in one call when items are built in code.
        /// </summary>
        public LocalizedItem(string key, string value)
        {
            Key = key;
            Value = value;
        }

        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
