/*
 * Lists the product segments as named integers. StringEnumConverter writes and reads them by name
 * rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NormeVik.Core.Enums
{
    /// <summary>
    /// Product segment
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SegmentType
    {
        Any = 0,
        Commercial = 1,
        Consumer = 2,
        Baiying = 3,
        /// <summary>
        /// Default is an alias of Any, so the value 0 compares equal to both.
        /// </summary>
        Default = Any,
        Classic = 4,
        Hybrid = 5,
        Modern = 6,
        S4Thin = 7,
    }
}
