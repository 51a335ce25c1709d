using System.Collections.Generic;
using Newtonsoft.Json;
using NormeVik.Core.Enums;

namespace NormeVik.Core.JsonObjects
{
    /// <summary>A module of a Get-ItemsToScan v3/v4 request with the tests asked for.</summary>
    public class ModuleItemsToScan
    {
        [JsonProperty("module")]
        public string Module { get; set; }

        [JsonProperty("tests")]
        public List<TestItemToScan> Tests { get; set; } = new List<TestItemToScan>();
    }

    public class TestItemToScan
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    /// <summary>The loading states of a scan category.</summary>
    public static class CategoryLoadingStatus
    {
        public static class Enum
        {
            public const ModuleLoadingStatus Loaded = ModuleLoadingStatus.Success;
        }
    }
}

namespace NormeVik.Core.DataTypes.GetItemsToScan
{
    /// <summary>A Get-ItemsToScan request of any version.</summary>
    public interface IItemsToScanRequest
    {
    }
}
