using System.Collections.Generic;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The test information summary.
    /// </summary>
    [JsonObject]
    public sealed class TestResult : BaseTestResult
    {
        /// <summary>
        /// Gets or sets the last set of messages.
        /// </summary>
        [JsonProperty("messages")]
        public IList<TestResultMessage> Messages { get; set; }
    }
}
