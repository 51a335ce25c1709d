/*
 * Describes a tool for JSON by id, name, description and a read-only list of parameters. Each
 * ToolParameter is an id/value string pair. Both classes are marked [Serializable] rather than
 * [JsonObject], and parameters use the keys "param_id" and "param_value".
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The tool information summary.
    /// </summary>
    [Serializable]
    public sealed class ToolInformationSummary
    {
        [JsonProperty("parameters")]
        public IReadOnlyList<ToolParameter> Parameters { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    [Serializable]
    public sealed class ToolParameter
    {
        [JsonProperty("param_id")]
        public string Id { get; set; }

        [JsonProperty("param_value")]
        public string Value { get; set; }
    }
}
