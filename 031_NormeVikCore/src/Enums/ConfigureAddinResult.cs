using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace NormeVik.Core.Enums
{
    /// <summary>
    /// Configuration result to notify frontend
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter), typeof(CamelCaseNamingStrategy))]
    public enum ConfigureAddinResult
    {
        /// <summary>
        /// Addin is by default configured for public.
        /// </summary>
        Success,

        ConfiguredSuccessfully = Success,

        /// <summary>
        /// Addin for this page has been configured once.
        /// </summary>
        AlreadyConfigured,

        /// <summary>
        /// Addin configuration failed.
        /// </summary>
        Fail,

        ConfigurationFailed = Fail
    }
}
