using NormeVik.Core.Enums;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Class that represents a component to which you can add tests
    /// </summary>
    [JsonObject]
    public sealed class Group : Serialization<Group>
    {
        /// <summary>
        /// The group id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// The name for the current group
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// The unique device identifier
        /// </summary>
        [JsonProperty(PropertyName = "Udi")]
        public string Udi { get; set; }

        /// <summary>
        /// Interface with a property that will be used when trying to obtain log files.
        /// </summary>
        [JsonIgnore]
        public string CLILogIdentifier => Udi;

        /// <summary>
        /// Extra name/index/value entries for the device. Starts empty, so callers can add entries
        /// without a null check.
        /// </summary>
        [JsonProperty(PropertyName = "metaInformation")]
        public List<InfoSummary> MetaInformation { get; set; } = new List<InfoSummary>();

        /// <summary>
        /// List with all the tests for this group
        /// </summary>
        [JsonProperty(PropertyName = "testList")]
        public List<TestInformationSummary> Tests { get; set; } = new List<TestInformationSummary>();

        /// <summary>
        /// List with all the tools for this group
        /// </summary>
        [JsonProperty(PropertyName = "toolList")]
        public List<ToolInformationSummary> Tools { get; set; } = new List<ToolInformationSummary>();

        /// <summary>
        /// List with the tags that need to be translated to HTML summary
        /// </summary>
        [JsonProperty(PropertyName = "complementaryInformation")]
        public Dictionary<ComplementaryInformationKeys, Dictionary<ComplementaryInformationEntryKeys, string>> ComplementaryInformation { get; set; } = new Dictionary<ComplementaryInformationKeys, Dictionary<ComplementaryInformationEntryKeys, string>>();
    }
}
