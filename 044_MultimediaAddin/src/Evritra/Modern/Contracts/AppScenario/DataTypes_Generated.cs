/*
 * Defines JSON shapes for scenario profiles: a current profile wrapping one Scenario, and lists of
 * feature entries given by name and switch, with CFeatureStatus adding a value. All fields are
 * strings, and all lists start null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.AppScenario
{
    public class CurrentScenarioProfile
    {
        /// <summary>
        /// The JSON key is scenario while the C# property is ScenarioInfo, so code and payload use
        /// different names for the same value.
        /// </summary>
        [JsonProperty("scenario")]
        public Scenario ScenarioInfo { get; set; }
    }

    public class Scenario
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        private List<CFeatureStatus> _featureStatus;
        [JsonProperty("featureStatus")]
        public List<CFeatureStatus> FeatureStatus
        {
            get => this._featureStatus;
            set => this._featureStatus = value;
        }
    }

    public class CFeatureStatus
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("switch")]
        public string Switch { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Uses the same featureStatus key as Scenario, but its entries are FeatureStatus objects,
    /// which have no value field.
    /// </summary>
    public class ScenarioProfile
    {
        private List<FeatureStatus> _featureStatusList;
        [JsonProperty("featureStatus")]
        public List<FeatureStatus> FeatureStatusList
        {
            get => this._featureStatusList;
            set => this._featureStatusList = value;
        }
    }

    public class FeatureStatus
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("switch")]
        public string Switch { get; set; }
    }
}
