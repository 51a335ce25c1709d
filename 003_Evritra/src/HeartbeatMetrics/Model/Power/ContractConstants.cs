using System.Diagnostics.CodeAnalysis;

namespace HeartbeatMetrics.Model.Power
{
    [ExcludeFromCodeCoverage]
    public sealed class ContractConstants
    {
        /// <summary>
        /// Cache for Get; it stays null until the first read.
        /// </summary>
        static ContractConstants _contractConstants;
        /// <summary>
        /// The ?? assignment builds the instance on first access and returns the cached one
        /// afterward; it takes no lock, so two threads racing on the first call can each build an
        /// instance, both holding the same strings.
        /// </summary>
        public static ContractConstants Get => _contractConstants ??
                                                    (_contractConstants = new ContractConstants
                                                    {
                                                        ContractName = "SystemManagement.Power",
                                                        ContractVersion = "1.0.0.0",
                                                        CommandNameGetCapability = "Get-Capability",
                                                        CommandNameGetAllPowerSettings = "Get-AllPowerSettings",
                                                        CommandNameGetITSMode = "Get-ITSMode",
                                                        CommandNameGetITSModeOnSystemChange = "Get-ITSModeOnSystemChange",
                                                        CommandNameSetITSMode = "Set-ITSMode",
                                                        CommandNameSetITSAutoTransition = "Set-ITSAutoTransition",
                                                        DataTypeCapabilityResponse = "CapabilityResponse",
                                                        DataTypePowerSettingsResponse = "PowerSettingsResponse",
                                                        DataTypePowerSettingsRequest = "PowerSettingsRequest",
                                                        KeyACAdapterType = "ACAdapterType",
                                                        KeyACAdapterMode = "Supported-ACAdapterMode",
                                                        KeyACAdapterWattageInWatts = "ACAdapterWattageInWatts",
                                                        KeyIsDispatcher = "IsDispatcher",
                                                        KeySupportedITSMode = "Supported-ITSMode",
                                                        KeyITSMode = "ITSMode",
                                                        KeyITSVersion = "ITSVersion",
                                                        KeyDispatcherVersion = "DispatcherVersion",
                                                        KeyIsAutoTransitionEnabled = "IsAutoTransitionEnabled",
                                                        KeyUISupportGeekMode = "UISupportGeekMode",
                                                        KeyIsGeekOptionGrey = "IsGeekOptionGrey",
                                                        KeyErrorCode = "ErrorCode",
                                                        KeyResponseDuration = "IntermediateResponseDuration"
                                                    }
                                                    );

        /// <summary>
        /// Together these two name and version the contract that the commands below belong to.
        /// </summary>
        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        /// <summary>
        /// Command names use a verb-noun form joined by a hyphen, such as "Get-Capability" and
        /// "Set-ITSMode".
        /// </summary>
        public string CommandNameGetCapability { get; private set; }
        public string CommandNameGetAllPowerSettings { get; private set; }
        public string CommandNameGetITSMode { get; private set; }
        public string CommandNameGetITSModeOnSystemChange { get; private set; }
        public string CommandNameSetITSMode { get; private set; }
        public string CommandNameSetITSAutoTransition { get; private set; }
        /// <summary>
        /// DataTypeCapabilityResponse is "CapabilityResponse", the same text as the name of the
        /// CapabilityResponse class in this namespace.
        /// </summary>
        public string DataTypeCapabilityResponse { get; private set; }
        public string DataTypePowerSettingsResponse { get; private set; }
        public string DataTypePowerSettingsRequest { get; private set; }
        /// <summary>
        /// Most Key properties hold their own name without the Key prefix, so KeyITSMode is
        /// "ITSMode"; KeyACAdapterMode, KeySupportedITSMode and KeyResponseDuration differ, holding
        /// "Supported-ACAdapterMode", "Supported-ITSMode" and "IntermediateResponseDuration".
        /// </summary>
        public string KeyACAdapterType { get; private set; }
        public string KeyACAdapterMode { get; private set; }
        public string KeyACAdapterWattageInWatts { get; private set; }
        public string KeyIsDispatcher { get; private set; }
        public string KeySupportedITSMode { get; private set; }
        public string KeyITSMode { get; private set; }
        public string KeyITSVersion { get; private set; }
        public string KeyDispatcherVersion { get; private set; }
        public string KeyIsAutoTransitionEnabled { get; private set; }
        public string KeyUISupportGeekMode { get; private set; }
        public string KeyIsGeekOptionGrey { get; private set; }
        public string KeyErrorCode { get; private set; }
        public string KeyResponseDuration { get; private set; }
    }
}
