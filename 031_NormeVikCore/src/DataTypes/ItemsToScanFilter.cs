using System;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// A filter to apply when getting the test items to scan
    /// </summary>
    public class ItemsToScanFilter
    {
        /// <summary>
        /// Friendly name of the device
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Description for this filter
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Criteria that must be met to apply filter
        /// </summary>
        public Func<bool> Criteria { get; set; }
        /// <summary>
        /// Filter to be applied for tests <see cref="DataTypes.TestInformationSummary"/>
        /// </summary>
        public Func<CategoryInformation, Group, TestInformationSummary, bool> Filter { get; set; }
    }
}
