namespace Evritra.Modern.Contracts.WiFiSecurity
{
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents a single key/value setting.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class Setting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Setting"/> class.
        /// </summary>
        public Setting()
        {
            // Empty rather than null, so a setting that is built but never assigned serializes as
            // an empty string and comparisons on Key do not need a null check.
            this.Key = string.Empty;
            this.Value = string.Empty;
        }

        /// <summary>
        /// Gets or sets the setting key.
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the setting value.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
