using System.Collections.Generic;
using NormeVik.Core.Enums;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// All the meta information data regarding a module.
    /// </summary>
    [JsonObject]
    public sealed class CategoryInformation
    {
        /// <summary>
        /// Gets or sets the module name.
        /// </summary>
        [JsonProperty("module")]
        public string Module { get; set; }

        /// <summary>
        /// Gets or sets the category name.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the category identifier.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the image data.
        /// </summary>
        [JsonProperty("imageData")]
        public string ImageData { get; set; }

        /// <summary>
        /// Gets or sets the status of the module load.
        /// </summary>
        [JsonProperty("loadingStatus")]
        public ModuleLoadingStatus LoadingStatus { get; set; }

        /// <summary>
        /// Gets or sets the loading error message.
        /// </summary>
        [JsonProperty("loadingErrorMessage")]
        public string LoadingErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the group list.
        /// </summary>
        [JsonProperty("groupList")]
        public List<Group> Groups { get; set; } = new List<Group>();
    }
}
