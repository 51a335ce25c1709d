/*
 * Defines the JSON shape of an all-scenario profile for Newtonsoft.Json: a list of scenarios, each
 * with a name, the processes it applies to and its Scenario settings, where each process can list
 * feature names to filter on. No constructor creates a list, so any list absent from the JSON
 * stays null after deserialization.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.AppScenario
{
    public class AllScenarioProfile
    {
        [JsonProperty("scenarioInfo")]
        public List<ScenarioInfo> ScenarioInfo { get; set; }
    }

    public class ScenarioInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("supportAppList")]
        public SupportAppList SupportAppList { get; set; }

        [JsonProperty("scenario")]
        public Scenario Scenario { get; set; }
    }

    public class SupportAppList
    {
        /// <summary>
        /// The explicit backing field behaves like an auto-property; nothing creates the list, so
        /// it is null until set or deserialized.
        /// </summary>
        private List<ProcessInfo> _processInfo;

        [JsonProperty("processInfo")]
        public List<ProcessInfo> ProcessInfo
        {
            get => this._processInfo;
            set => this._processInfo = value;
        }
    }

    public class ProcessInfo
    {
        [JsonProperty("processName")]
        public string ProcessName { get; set; }
        [JsonProperty("appType")]
        public string AppType { get; set; }
        [JsonProperty("packageName")]
        public string PackageName { get; set; }

        private FilterFeature _filterFeature;
        [JsonProperty("filterFeature")]
        public FilterFeature FilterFeature
        {
            get => this._filterFeature;
            set => this._filterFeature = value;
        }
    }

    public class FilterFeature
    {
        [JsonProperty("featureName")]
        public List<FeatureName> FeatureName { get; set; }
    }

    public class FeatureName
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
