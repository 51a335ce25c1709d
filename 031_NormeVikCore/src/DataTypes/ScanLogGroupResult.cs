using System.Collections.Generic;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The group result returned in the test operation.
    /// </summary>
    [JsonObject]
    public sealed class ScanLogGroupResult : BaseGroupResult
    {
        /// <summary>
        /// Gets or sets the list of test results in the group
        /// </summary>
        [JsonProperty("testResultList")]
        public List<ScanLogTestResult> TestResults { get; set; } = new List<ScanLogTestResult>();

        public ScanLogGroupResult()
        {
        }
        /// <summary>
        /// Builds a log copy of a live group result. A null TestResults list on the source throws.
        /// </summary>
        public ScanLogGroupResult(GroupResult groupResult)
        {
            Id = groupResult.Id;
            ModuleName = groupResult.ModuleName;
            ResultCode = groupResult.ResultCode;
            ResultDescription = groupResult.ResultDescription;
            TestResults = new List<ScanLogTestResult>();
            // Each test result is converted one by one, so the log keeps the same order.
            foreach (var testResult in groupResult.TestResults)
            {
                TestResults.Add(new ScanLogTestResult(testResult));
            }
        }
    }
}
