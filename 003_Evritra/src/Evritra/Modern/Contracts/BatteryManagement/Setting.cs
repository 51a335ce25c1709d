using Newtonsoft.Json;
using System.Xml.Serialization;
namespace Evritra.Modern.Contracts.BatteryManagement
{
    /// <summary>
    /// Provides setting.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [XmlRootAttribute("Setting")]
    public sealed class Setting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Setting"/> class.
        /// </summary>
        public Setting()
        {
            // Defaults are empty strings rather than null, so consumers comparing Key or Value
            // never see null on a freshly built entry.
            this.Key = string.Empty;
            this.Value = string.Empty;
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        [XmlAttribute("key")]
        [JsonProperty("key")]
        public string Key
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [JsonProperty("value")]
        [XmlText]
        public string Value
        {
            // Serialized as the element text in XML, while Key goes in an attribute.
            get;
            set;
        }
    }

}
