/*
 * Publishes the keyboard contract's identifying strings from one instance that Get builds on first
 * read and returns on every later read. It holds the contract name and version, command names
 * grouped as all-settings, backlight, prime key and Fn lock, the data type names and the value
 * keys. Private setters leave the object initializer in Get as the only writer. All four data type
 * strings name classes in this namespace: KeyboardSettingsRequest, KeyboardSettingsResponse,
 * CommonResponse and CapabilityResponse.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
    /// <summary>
    /// KeyboardContractConstants holds constant values for consumption by clients of Keyboard Addin
    /// </summary>
    public class KeyboardContractConstants
    {
        /// <summary>
        /// Null until Get is first read; afterwards every read returns this same object.
        /// </summary>
        private static KeyboardContractConstants _contractConstants;          
        public static KeyboardContractConstants Get
        {
            get
            {
                if (_contractConstants == null)
                {
                    // Backlight and Fn lock each have a Get, GetOnSystemChange and Set command,
                    // the all-settings group has Get and GetOnSystemChange, and prime key has only
                    // Get.
                    _contractConstants = new KeyboardContractConstants
                    {
                        ContractName = "SystemManagement.Keyboard",
                        ContractVersion = "1.0.0.0",

                        CommandNameGetAllSettings = "Get-All-Settings",
                        CommandNameGetAllSettingsOnSystemChange = "Get-All-SettingsOnSystemChange",
                        CommandNameGetCapabilities = "Get-Capability",

                        CommandNameGetBacklight = "Get-Backlight",
                        CommandNameGetBacklightOnSystemChange = "Get-BacklightOnSystemChange",
                        CommandNameSetBacklight = "Set-Backlight",

                        CommandNameGetPrimeKey = "Get-PrimeKey",

                        CommandNameGetFnLockStatus = "Get-FnLockStatus",
                        CommandNameGetFnLockStatusOnSystemChange = "Get-FnLockStatusOnSystemChange",
                        CommandNameSetFnLockStatus = "Set-FnLockStatus",

                        DataTypeCapabilityResponse = "CapabilityResponse",
                        DataTypeKeyboardRequest = "KeyboardSettingsRequest",
                        DataTypeKeyboardResponse = "KeyboardSettingsResponse",
                        DataTypeCommonResponse = "CommonResponse",
                        ValueKeyboardBacklightControl = "KeyboardBacklightControl",
                        ValueKeyboardBacklightStatus = "KeyboardBacklightStatus",
                        ValueKeyboardBacklightLevel = "KeyboardBacklightLevel",
                        ValuePrimeKey = "PrimeKey",
                        ValueFnLockStatus = "FnLock",
                        ValueIntermediateDuration = "IntermediateResponseDuration"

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

        /// <summary>
        /// Holds Get-Capability, the same string as the display and OLED capability commands, so
        /// the command string alone does not say which contract it belongs to.
        /// </summary>
        public string CommandNameGetCapabilities
        {
            get; private set;
        }

        public string CommandNameGetBacklight
        {
            get; private set;
        }

        public string CommandNameGetBacklightOnSystemChange
        {
            get; private set;
        }

        public string CommandNameSetBacklight
        {
            get; private set;
        }

        public string CommandNameGetPrimeKey
        {
            get; private set;
        }

        public string CommandNameGetFnLockStatus
        {
            get; private set;
        }

        public string CommandNameGetFnLockStatusOnSystemChange
        {
            get; private set;
        }

        public string CommandNameSetFnLockStatus
        {
            get; private set;
        }
        public string CommandNameGetAllSettings
        {
            get; private set;
        }
        public string CommandNameGetAllSettingsOnSystemChange
        {
            get; private set;
        }

        /// <summary>
        /// The data type strings equal class names in this namespace, e.g. DataTypeKeyboardRequest
        /// holds KeyboardSettingsRequest.
        /// </summary>
        public string DataTypeCommonResponse
        {
            get; private set;
        }

        public string DataTypeKeyboardRequest
        {
            get; private set;
        }

        public string DataTypeKeyboardResponse
        {
            get; private set;
        }

        public string DataTypeCapabilityResponse
        {
            get; private set;
        }

        /// <summary>
        /// Value keys differ from their property names in places: ValueFnLockStatus holds FnLock,
        /// and ValueIntermediateDuration holds IntermediateResponseDuration.
        /// </summary>
        public string ValueKeyboardBacklightControl
        {
            get; private set;
        }

        public string ValueKeyboardBacklightStatus
        {
            get; private set;
        }

        public string ValueKeyboardBacklightLevel
        {
            get; private set;
        }

        public string ValuePrimeKey
        {
            get; private set;
        }

        public string ValueFnLockStatus
        {
            get; private set;
        }

        /// <summary>
        /// Same string as IntermediateResponseDuration in the display constants.
        /// </summary>
        public string ValueIntermediateDuration
        {
            get; private set;
        }
    }
}
