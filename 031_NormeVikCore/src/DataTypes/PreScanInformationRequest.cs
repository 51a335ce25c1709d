/*
 * Carries the language code and the tests that pre-scan information is requested for.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public sealed class PreScanInformationRequest : Serialization<PreScanInformationRequest>
    {
        [JsonProperty(PropertyName = "lang")]
        public string Lang { get; set; }

        /// <summary>
        /// Unlike most lists in these types, this one has no initializer, so it stays null when
        /// "tests" is missing from the input.
        /// </summary>
        [JsonProperty(PropertyName = "tests")]
        public List<TestRequest> Tests { get; set; }
    }
}
