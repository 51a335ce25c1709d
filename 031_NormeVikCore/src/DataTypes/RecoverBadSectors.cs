/*
 * Holds the JSON shapes for bad-sector recovery. The request lists the devices to process as plain
 * strings. Each response item reports one device: its identity, its sector counts, elapsed time,
 * percentage complete and a result status.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class RecoverBadSectorsRequest
    {
        [JsonProperty(PropertyName = "devices")]
        public List<string> Devices { get; set; }
    }

    [JsonObject]
    public class RecoverBadSectorsResponse
    {
        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "deviceName")]
        public string DeviceName { get; set; }

        /// <summary>
        /// The four counts are long, so disks with more sectors than an int can hold still fit.
        /// </summary>
        [JsonProperty(PropertyName = "numberOfSectors")]
        public long NumberOfSectors { get; set; }

        [JsonProperty(PropertyName = "numberOfBadSectors")]
        public long NumberOfBadSectors { get; set; }

        [JsonProperty(PropertyName = "numberOfFixedSectors")]
        public long NumberOfFixedSectors { get; set; }

        [JsonProperty(PropertyName = "numberOfNonFixedSectors")]
        public long NumberOfNonFixedSectors { get; set; }

        [JsonProperty(PropertyName = "elapsedTime")]
        public string ElapsedTime { get; set; }

        /// <summary>
        /// An integer percentage, on the same 0 to 100 scale as the mapper's start and complete
        /// constants.
        /// </summary>
        [JsonProperty(PropertyName = "percentageComplete")]
        public int PercentageComplete { get; set; }

        [JsonProperty(PropertyName = "status")]
        public TestResultType Status { get; set; }
    }
}
