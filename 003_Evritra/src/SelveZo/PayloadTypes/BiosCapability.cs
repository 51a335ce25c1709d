using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;

namespace SelveZo.PayloadTypes
{
    /// <summary>
    /// BIOS capability reply. SupportGPUMode (JSON supportSwitchGPU) is a UInt32, not a Boolean, so
    /// read it as a number rather than a yes/no flag.
    /// </summary>
    public class BiosCapability : Serialization<BiosCapability>
    {
        /// <summary>
        /// is super mode is support
        /// </summary>
        [JsonProperty("supportSuperMode")]
        public Boolean SupportSuperMode { get; set; }

        /// <summary>
        /// is support switch GPU
        /// </summary>
        [JsonProperty("supportSwitchGPU")]
        public UInt32 SupportGPUMode { get; set; }

        /// <summary>
        /// is support Fn+ctrl swap bios mode
        /// </summary>
        [JsonProperty("supportFnCtrlSwap")]
        public Boolean SupportFnCtrlSwap { get; set; }

        /// <summary>
        /// command status
        /// true : successful
        /// false : failed
        /// </summary>
        [JsonProperty("commandStatus")]
        public Boolean CommandStatus { get; set; }
    }
}
