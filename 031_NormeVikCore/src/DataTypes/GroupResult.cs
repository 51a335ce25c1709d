using System.Collections.Generic;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The group result returned in the test operation.
    /// </summary>
    [JsonObject]
    public sealed class GroupResult : BaseGroupResult
    {
        /// <summary>
        /// Gets or sets the list of test results in the group
        /// </summary>
        [JsonProperty("testResultList")]
        public List<TestResult> TestResults { get; set; } = new List<TestResult>();
    }
}
