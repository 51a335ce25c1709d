/*
 * JSON models for a battery and machine warranty response, read through Newtonsoft.Json attribute
 * names. BatteryWarrantyResponse wraps a code, a WarrantyMsg and a WarrantyData, and WarrantyData
 * holds two WarrantyInfo records, one for the battery and one for the machine. Dates stay as
 * strings, and nullable fields stay null when absent from the JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.BatteryManagement.BatteryWarranty
{
    #region Enums
    /// <summary>
    /// Other has no explicit value, so it follows Laptop and is 2.
    /// </summary>
    public enum MachineType
    {
        Laptop = 1,
        Other
    }

    /// <summary>
    /// Status is nullable in WarrantyInfo, so a missing field stays null instead of becoming
    /// NotAvailable (0).
    /// </summary>
    public enum WarrantyStatus
    {
        NotAvailable = 0,
        Available = 1
    }
    #endregion

    #region Common
    /// <summary>
    /// StartDate and EndDate are kept as raw strings, so no date format is checked during
    /// deserialization.
    /// </summary>
    public class WarrantyInfo
    {
        [JsonProperty("start")]
        public string StartDate { get; set; }

        [JsonProperty("end")]
        public string EndDate { get; set; }

        [JsonProperty("duration")]
        public int? Duration { get; set; }

        [JsonProperty("remainingDays")]
        public int? RemainingDays { get; set; }

        [JsonProperty("remainingMonths")]
        public int? RemainingMonths { get; set; }

        [JsonProperty("status")]
        public WarrantyStatus? Status { get; set; }

        [JsonProperty("upgrade")]
        public List<int> Upgrade { get; set; }

        [JsonProperty("statusLevel")]
        public string StatusLevel { get; set; }
    }

    public class BatteryWarrantyResponse
    {
        [JsonProperty("data")]
        public WarrantyData Data { get; set; }

        [JsonProperty("code")]
        public int? Code { get; set; }

        [JsonProperty("msg")]
        public WarrantyMsg Msg { get; set; }

    }

    public class WarrantyData
    {
        [JsonProperty("sn")]
        public string SN { get; set; }

        [JsonProperty("mtm")]
        public string MTM { get; set; }

        [JsonProperty("type")]
        public MachineType? Type { get; set; }

        [JsonProperty("serverToday")]
        public string ServerToday { get; set; }

        [JsonProperty("iframeUrl")]
        public string IframeUrl { get; set; }

        /// <summary>
        /// The JSON field "sbty" fills BatteryWarranty, while "warranty" fills MachineWarranty;
        /// both use the same WarrantyInfo shape.
        /// </summary>
        [JsonProperty("sbty")]
        public WarrantyInfo BatteryWarranty { get; set; }

        [JsonProperty("warranty")]
        public WarrantyInfo MachineWarranty { get; set; }
    }

    public class WarrantyMsg
    {
        [JsonProperty("desc")]
        public string Desc { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
    #endregion
}
