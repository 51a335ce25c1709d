namespace NormeVik.Core.Modules.Util
{
    /// <summary>
    /// All the information regarding modules currently supported.
    /// </summary>
    public static class ModuleInformation
    {
        /// <summary>
        /// Module identifiers are the lowercase strings exchanged in requests and results, and a
        /// module's ModuleId returns one of them. Changing a value changes what callers must send
        /// and match, so keep them stable and unique.
        /// </summary>
        public static readonly string AudioControllerId = "audio_controller";

        /// <summary>
        /// The battery module identifier.
        /// </summary>
        public static readonly string BatteryId = "battery";

        /// <summary>
        /// The bluetooth module identifier.
        /// </summary>
        public static readonly string BluetoothId = "bluetooth";

        /// <summary>
        /// The cpu module identifier.
        /// </summary>
        public static readonly string CpuId = "cpu";

        /// <summary>
        /// The display module identifier.
        /// </summary>
        public static readonly string DisplayId = "display";

        /// <summary>
        /// The external display module identifier.
        /// </summary>
        public static readonly string DisplayInterfaceId = "display_interface";

        /// <summary>
        /// The fan module identifier.
        /// </summary>
        public static readonly string FanId = "fan";

        /// <summary>
        /// The memory module identifier.
        /// </summary>
        public static readonly string MemoryId = "memory";

        /// <summary>
        /// The motherboard module identifier.
        /// </summary>
        public static readonly string MotherboardId = "motherboard";

        /// <summary>
        /// The processor module identifier.
        /// </summary>
        public static readonly string ProcessorId = "processor";

        /// <summary>
        /// The raid module identifier.
        /// </summary>
        public static readonly string RaidId = "raid";

        /// <summary>
        /// The sensors module identifier.
        /// </summary>
        public static readonly string SensorsId = "sensors";

        /// <summary>
        /// The sim card module identifier.
        /// </summary>
        public static readonly string SimCardId = "sim_card";

        /// <summary>
        /// The storage module identifier.
        /// </summary>
        public static readonly string StorageId = "storage";

        /// <summary>
        /// The video card module identifier.
        /// </summary>
        public static readonly string VideoCardId = "video_card";

        /// <summary>
        /// The wired ethernet module identifier.
        /// </summary>
        public static readonly string WiredEthernetId = "wired_ethernet";

        /// <summary>
        /// The wireless module identifier.
        /// </summary>
        public static readonly string WirelessId = "wireless";
    }
}
