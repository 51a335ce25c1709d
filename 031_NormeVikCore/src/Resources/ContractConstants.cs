namespace NormeVik.Core.Resources
{
    /// <summary>The contract each scan module answers on, and its key (the module id).</summary>
    public sealed class ContractConstants
    {
        private const string HardwareScanContract = "SystemManagement.HardwareScan.General";
        private static ContractConstants _contractConstants;

        public static ContractConstants Get => _contractConstants ?? (_contractConstants = new ContractConstants());

        public string AudioControllerContractName { get; private set; } = HardwareScanContract;
        public string AudioControllerKey { get; private set; } = "audio_controller";
        public string BatteryContractName { get; private set; } = HardwareScanContract;
        public string BatteryKey { get; private set; } = "battery";
        public string BluetoothContractName { get; private set; } = HardwareScanContract;
        public string BluetoothKey { get; private set; } = "bluetooth";
        public string CpuContractName { get; private set; } = HardwareScanContract;
        public string CpuKey { get; private set; } = "cpu";
        public string DisplayContractName { get; private set; } = HardwareScanContract;
        public string DisplayKey { get; private set; } = "display";
        public string DisplayInterfaceContractName { get; private set; } = HardwareScanContract;
        public string DisplayInterfaceKey { get; private set; } = "display_interface";
        public string FanContractName { get; private set; } = HardwareScanContract;
        public string FanKey { get; private set; } = "fan";
        public string MemoryContractName { get; private set; } = HardwareScanContract;
        public string MemoryKey { get; private set; } = "memory";
        public string MotherboardContractName { get; private set; } = HardwareScanContract;
        public string MotherboardKey { get; private set; } = "motherboard";
        public string RaidContractName { get; private set; } = HardwareScanContract;
        public string RaidKey { get; private set; } = "raid";
        public string SensorsContractName { get; private set; } = HardwareScanContract;
        public string SensorsKey { get; private set; } = "sensors";
        public string SimCardContractName { get; private set; } = HardwareScanContract;
        public string SimCardKey { get; private set; } = "sim_card";
        public string StorageContractName { get; private set; } = HardwareScanContract;
        public string StorageKey { get; private set; } = "storage";
        public string VideoCardContractName { get; private set; } = HardwareScanContract;
        public string VideoCardKey { get; private set; } = "video_card";
        public string WiredEthernetContractName { get; private set; } = HardwareScanContract;
        public string WiredEthernetKey { get; private set; } = "wired_ethernet";
        public string WirelessContractName { get; private set; } = HardwareScanContract;
        public string WirelessKey { get; private set; } = "wireless";
    }
}
