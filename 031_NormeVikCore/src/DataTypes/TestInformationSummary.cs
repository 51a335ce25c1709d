using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Class that represents a test group
    /// </summary>
    [JsonObject]
    public sealed class TestInformationSummary : Serialization<TestInformationSummary>
    {
        /// <summary>
        /// The test unique identifier
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// The name of the test
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// The description of the test
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// The unique Id of the resources group in wich the test will be run
        /// </summary>
        [JsonProperty(PropertyName = "groupId")]
        public string GroupID { get; set; }

        /// <summary>
        /// Flag to identify if the test is an attended test
        /// </summary>
        [JsonProperty(PropertyName = "isAttended")]
        public bool IsAttended { get; set; }
    }
}
