/*
 * Publishes the display contract's identifying strings from one lazily built instance: the
 * contract name and version, the command names, the value keys and the data type names. Get builds
 * the instance on first read with an object initializer and returns that same object on every
 * later read. Every property has a private setter, so that initializer inside the class is the
 * only writer and callers can only read. The four data type strings equal the names of the
 * CommonResponse, DisplaySettingsRequest, DisplaySettingsResponse and CapabilityResponse classes
 * in this namespace.
 */
namespace Evritra.Modern.Contracts.Display
{
    /// <summary>
    /// DisplayContractConstants holds constant values for consumption by clients of Display Addin
    /// </summary>
    public class DisplayContractConstants
    {
        /// <summary>
        /// Null until Get is first read, then reused by every later read.
        /// </summary>
        private static DisplayContractConstants _contractConstants;          
        public static DisplayContractConstants Get
        {
            get
            {
                if (_contractConstants == null)
                {
                    // Command strings are not unique across contracts: Get-Capability also appears
                    // in the keyboard and OLED constants, and Get-DisplaySettings in the OLED
                    // constants, so a command string alone does not identify the contract.
                    _contractConstants = new DisplayContractConstants
                    {

                        ContractName = "SystemManagement.Display",
                        ContractVersion = "1.0.0.0",  
                                              
                        CommnadGetCapabilityes = "Get-Capability",
                        CommandGetAverageBrightness = "Get-Last30DaysAverageBrightness",
                        CommandNameGetBrightness = "Get-Brightness",
                        CommandNameGetSettings = "Get-DisplaySettings",
                        CommandNameSetSettings = "Set-DisplaySettings",
                        CommandNameGetSettingsChange = "Get-DisplaySettingsOnSystemChange",
                        CommandNameLaunchDisplayProperty = "Launch-Display-Property",
                        ValAverageBrightness = "Last30DaysAverageBrightness",
                        ValBrightness = "Brightness",
                        ValBrightnessRange = "Supported-BrightnessLevel",
                        ValAutoBrightness = "AutoBrightness",
                        ValScreenRotation = "AutoRotation",
                        ValSupportedDisplayOrientation = "Supported-DisplayOrientation",
                        ValDisplayOrientation = "DisplayOrientation",
                        ValSetBrightnessWhenScreenLock = "SetBrightnessWhenScreenLock",
                        ValSupportedBrightnessLevelOnLockScreen = "Supported-BrightnessLevelOnLockScreen",
                        ValBrightnessLevelOnLockScreen = "BrightnessLevelOnLockScreen",
                        ValDisplayProperty = "DisplayPropertyControlPanel",
                        ValDisplayPortSwitch = "DisplayPortSwitch",
            
                        IntermediateResponseDuration = "IntermediateResponseDuration",
                  
                        DataTypeCommonResponse = "CommonResponse",
                        DataTypeDisplayRequest = "DisplaySettingsRequest",
                        DataTypeDisplayResponse = "DisplaySettingsResponse",
                        DataTypeCapabilityResponse = "CapabilityResponse"
                    };
                }
                return _contractConstants;
            }
        }

        public string ContractName
        {
            get; private set;
        }

        public string ContractVersion
        {
            get; private set;
        }

        public string CommnadGetCapabilityes
        {
            get; private set;
        }
        public string CommandGetAverageBrightness
        {
            get; private set;
        }

        public string CommandNameGetBrightness
        {
            get; private set;
        }

        public string CommandNameGetSettings
        {
            get; private set;
        }

        public string CommandNameSetSettings
        {
            get; private set;
        }

        public string CommandNameGetSettingsChange
        {
            get; private set;
        }

        public string CommandNameLaunchDisplayProperty
        {
            get; private set;
        }

        public string DataTypeDisplayRequest
        {
            get; private set;
        }

        public string DataTypeDisplayResponse
        {
            get; private set;
        }

        public string DataTypeCapabilityResponse
        {
            get; private set;
        }

        public string DataTypeCommonResponse
        {
            get; private set;
        }

        /// <summary>
        /// Several value keys differ from their property names, e.g. ValScreenRotation holds
        /// AutoRotation and ValBrightnessRange holds Supported-BrightnessLevel, so compare against
        /// the property rather than retyping its name.
        /// </summary>
        public string ValAverageBrightness
        {
            get; private set;
        }

        public string ValBrightnessRange
        {
            get; private set;
        }

        public string ValBrightness
        {
            get; private set;
        }

        public string ValAutoBrightness
        {
            get; private set;
        }

        public string ValScreenRotation
        {
            get; private set;
        }

        public string ValSupportedDisplayOrientation
        {
            get; private set;
        }

        public string ValDisplayOrientation
        {
            get; private set;
        }

        public string ValSetBrightnessWhenScreenLock
        {
            get; private set;
        }

        /// <summary>
        /// The lock screen pair follows the same pattern as the orientation pair: the Supported-
        /// prefix marks the key for the allowed levels.
        /// </summary>
        public string ValSupportedBrightnessLevelOnLockScreen
        {
            get; private set;
        }

        public string ValBrightnessLevelOnLockScreen
        {
            get; private set;
        }

        public string ValDisplayProperty
        {
            get; private set;
        }

        public string ValDisplayPortSwitch
        {
            get; private set;
        }
 
        /// <summary>
        /// Unlike the other keys this one has no Val prefix; the keyboard constants hold the same
        /// string in ValueIntermediateDuration.
        /// </summary>
        public string IntermediateResponseDuration
        {
            get; private set;
        }
    }
}
