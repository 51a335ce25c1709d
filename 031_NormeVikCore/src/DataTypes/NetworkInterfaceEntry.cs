/*
 * Describes one network interface for JSON as index, name and MAC strings.
 */
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class NetworkInterfaceEntry
    {
        /// <summary>
        /// The parameterless constructor lets the JSON deserializer create an instance before it
        /// fills the properties.
        /// </summary>
        public NetworkInterfaceEntry()
        {
        }

        public NetworkInterfaceEntry(string index, string name, string mac)
        {
            Index = index;
            Name = name;
            MAC = mac;
        }
        [JsonProperty("index")]
        public string Index { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("mac")]
        public string MAC { get; set; }
    }
}
