/*
 * Holds the fixed command names, data type names and setting keys of the SystemManagement.Power
 * contract in one lazily built shared instance. The Get getter creates the instance on first
 * access, fills every string, stores it in the static field and returns the cached object on later
 * calls. The power request and response classes read the Key values through Get to name and find
 * entries in their setting lists, so changing a string changes the wire format for both writing
 * and reading.
 */
namespace Evritra.Modern.Contracts.Power
{
    public sealed class ContractConstants
    {
        /// <summary>
        /// Cache for the single instance; it stays null until Get is first read, and only the Get
        /// getter assigns it.
        /// </summary>
        private static ContractConstants contractConstants;

        public static ContractConstants Get
        {
            get
            {
                if (contractConstants == null)
                {
                    // This local shadows the static field, so every property is filled on an
                    // object that Get cannot yet return; the field is assigned only after all
                    // values are set.
                    var contractConstants = new ContractConstants();
                    contractConstants.ContractName = "SystemManagement.Power";
                    contractConstants.ContractVersion = "1.0.0.0";
                    contractConstants.CommandNameGetCapability = "Get-Capability";
                    contractConstants.CommandNameGetAllPowerSettings = "Get-AllPowerSettings";
                    contractConstants.CommandNameGetItsMode = "Get-ITSMode";
                    contractConstants.CommandNameGetItsModeOnSystemChange = "Get-ITSModeOnSystemChange";
                    contractConstants.CommandNameSetItsMode = "Set-ITSMode";
                    contractConstants.CommandNameSetItsAutoTransition = "Set-ITSAutoTransition";
                    contractConstants.DataTypeCapabilityResponse = "CapabilityResponse";
                    contractConstants.DataTypePowerSettingsResponse = "PowerSettingsResponse";
                    contractConstants.DataTypePowerSettingsRequest = "PowerSettingsRequest";
                    contractConstants.KeyAcAdapterType = "ACAdapterType";
                    contractConstants.KeyAcAdapterMode = "Supported-ACAdapterMode";
                    contractConstants.KeyAcAdapterWattageInWatts = "ACAdapterWattageInWatts";
                    contractConstants.KeyIsDispatcher = "IsDispatcher";
                    contractConstants.KeySupportedItsMode = "Supported-ITSMode";
                    contractConstants.KeyItsMode = "ITSMode";
                    contractConstants.KeyItsVersion = "ITSVersion";
                    contractConstants.KeyDispatcherVersion = "DispatcherVersion";
                    contractConstants.KeyIsAutoTransitionEnabled = "IsAutoTransitionEnabled";
                    contractConstants.KeyUISupportGeekMode = "UISupportGeekMode";
                    contractConstants.KeyIsGeekOptionGrey = "IsGeekOptionGrey";
                    contractConstants.KeyErrorCode = "ErrorCode";
                    contractConstants.KeyResponseDuration = "IntermediateResponseDuration";

                    // The class-qualified name is required because the local hides the field;
                    // without it the line would assign the local to itself and every call would
                    // build a new instance.
                    ContractConstants.contractConstants = contractConstants;
                }

                return contractConstants;
            }
        }

        /// <summary>
        /// Private setters mean these values can only be set inside this class, so consumers always
        /// see the strings assigned in Get.
        /// </summary>
        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }

        public string CommandNameGetCapability { get; private set; }
        public string CommandNameGetAllPowerSettings { get; private set; }

        // Get ItsModeType
        public string CommandNameGetItsMode { get; private set; }

        // Get ItsModeType with response duration set
        public string CommandNameGetItsModeOnSystemChange { get; private set; }

        // Set ItsModeType
        public string CommandNameSetItsMode { get; private set; }
        public string CommandNameSetItsAutoTransition { get; private set; }

        public string DataTypeCapabilityResponse { get; private set; }
        public string DataTypePowerSettingsResponse { get; private set; }
        public string DataTypePowerSettingsRequest { get; private set; }

        // Settings in PowerSettingsResponse and expected in PowerSettingsRequest
        public string KeyAcAdapterType { get; private set; }
        /// <summary>
        /// Setting lookups compare keys with ==, which is ordinal and case-sensitive, so each key
        /// string must match the sender's text exactly.
        /// </summary>
        public string KeyAcAdapterMode { get; private set; }
        public string KeyAcAdapterWattageInWatts { get; private set; }
        public string KeyIsDispatcher { get; private set; }
        /// <summary>
        /// Holds "Supported-ITSMode"; the power settings response writes all its supported-mode
        /// flags under this one key as a comma-separated list.
        /// </summary>
        public string KeySupportedItsMode { get; private set; }
        public string KeyItsMode { get; private set; }
        public string KeyItsVersion { get; private set; }
        public string KeyDispatcherVersion { get; private set; }
        public string KeyIsAutoTransitionEnabled { get; private set; }
        public string KeyUISupportGeekMode { get; private set; }
        public string KeyIsGeekOptionGrey { get; private set; }
        public string KeyErrorCode { get; private set; }
        /// <summary>
        /// Holds "IntermediateResponseDuration", the key under which the power settings request
        /// carries ResponseDuration.
        /// </summary>
        public string KeyResponseDuration { get; private set; }
    }
}
