/*
 * Provides one shared set of keyboard contract strings: the contract name and version, command
 * names, data type names and value names. The first read of Get builds the instance and fills
 * every property, and later reads return that same object. Setters are private, so outside code
 * can only read the strings.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
	/// <summary>
	/// No constructor is declared, so the public default one exists; an instance made with new
	/// instead of through Get has every property null.
	/// </summary>
	public class KeyboardContractConstants
    {
        /// <summary>
        /// The shared instance
        /// </summary>
        private static KeyboardContractConstants _contractConstants;

        /// <summary>
        /// Gets this instance.
        /// </summary>
        /// <value>The shared instance.</value>
        public static KeyboardContractConstants Get
        {
            get
            {
                // The null check makes creation lazy: nothing is built until the first read, and
                // the field then keeps the instance for every later call.
                if (_contractConstants == null)
                {
                    _contractConstants = new KeyboardContractConstants();
                    // Name and version identify the contract as a whole; the groups after them
                    // name its commands, data types and values.
                    _contractConstants.ContractName       = "SystemManagement.Keyboard";
                    _contractConstants.ContractVersion    = "1.0.0.0";
                    // Command names use a hyphenated verb-noun form, and three Get commands have
                    // an OnSystemChange twin, e.g. Get-Backlight with Get-BacklightOnSystemChange.
                    _contractConstants.CommandNameGetAllSettings = "Get-All-Settings";
                    _contractConstants.CommandNameGetAllSettingsOnSystemChange = "Get-All-SettingsOnSystemChange";
                    // The capability command text is singular, "Get-Capability", although the
                    // property name is plural.
                    _contractConstants.CommandNameGetCapabilities = "Get-Capability";
                    _contractConstants.CommandNameGetBacklight = "Get-Backlight";
                    _contractConstants.CommandNameGetBacklightOnSystemChange = "Get-BacklightOnSystemChange";
                    _contractConstants.CommandNameSetBacklight = "Set-Backlight";
                    _contractConstants.CommandNameSetBacklightReserve = "Set-BacklightReserve";
                    _contractConstants.CommandNameSetBacklightAutoDim = "Set-BacklightAutoDim";
                    _contractConstants.CommandNameSetBacklightTimeOutStatus = "Set-BacklightTimeOutStatus";
                    _contractConstants.CommandNameGetPrimeKey = "Get-PrimeKey";
                    _contractConstants.CommandNameGetFnLockStatus = "Get-FnLockStatus";
                    _contractConstants.CommandNameGetFnLockStatusOnSystemChange = "Get-FnLockStatusOnSystemChange";
                    _contractConstants.CommandNameSetFnLockStatus = "Set-FnLockStatus";
                    // Each data type string equals the name of a serializable class in this
                    // namespace, e.g. "CommonResponse" for CommonResponse.
                    _contractConstants.DataTypeCapabilityResponse = "CapabilityResponse";
                    _contractConstants.DataTypeKeyboardRequest = "KeyboardSettingsRequest";
                    _contractConstants.DataTypeKeyboardResponse = "KeyboardSettingsResponse";
                    _contractConstants.DataTypeCommonResponse = "CommonResponse";
                    // Most value strings equal their property name without the Value prefix;
                    // ValueFnLockStatus holds "FnLock" and ValueIntermediateDuration holds
                    // "IntermediateResponseDuration" instead.
                    _contractConstants.ValueKeyboardBacklightControl = "KeyboardBacklightControl";
                    _contractConstants.ValueKeyboardBacklightStatus = "KeyboardBacklightStatus";
                    _contractConstants.ValueKeyboardBacklightReserve = "KeyboardBacklightReserve";
                    _contractConstants.ValueKeyboardBacklightLevel = "KeyboardBacklightLevel";
                    _contractConstants.ValueKeyboardBacklightAutoDimCapability = "KeyboardBacklightAutoDimCapability";
                    _contractConstants.ValueKeyboardBacklightAutoDimStatus = "KeyboardBacklightAutoDimStatus";
                    _contractConstants.ValueIsCVDSP = "IsCVDSP";
                    _contractConstants.ValueKeyboardBacklightTimeOut = "KeyboardBacklightTimeOut";
                    _contractConstants.ValueKeyboardBacklightTimeOutLevel = "KeyboardBacklightTimeOutLevel";
                    _contractConstants.ValuePrimeKey = "PrimeKey";
                    _contractConstants.ValueFnLockStatus = "FnLock";
                    _contractConstants.ValueIntermediateDuration = "IntermediateResponseDuration";
                }

                // Returns the cached instance, so every caller of Get shares the same object and
                // strings.
                return _contractConstants;
            }
        }
        /// <summary>
        /// Private setters limit writes to this class, which means the initializer inside Get.
        /// </summary>
        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        public string CommandNameGetCapabilities { get; private set; }
        public string CommandNameGetBacklight { get; private set; }
        public string CommandNameGetBacklightOnSystemChange { get; private set; }
        public string CommandNameSetBacklight { get; private set; }
        public string CommandNameSetBacklightReserve { get; private set; }
        public string CommandNameSetBacklightAutoDim { get; private set; }
        public string CommandNameSetBacklightTimeOutStatus { get; private set; }
        public string CommandNameGetPrimeKey { get; private set; }
        public string CommandNameGetFnLockStatus { get; private set; }
        public string CommandNameGetFnLockStatusOnSystemChange { get; private set; }
        public string CommandNameSetFnLockStatus { get; private set; }
        public string CommandNameGetAllSettings { get; private set; }
        public string CommandNameGetAllSettingsOnSystemChange { get; private set; }
        public string DataTypeCommonResponse { get; private set; }
        public string DataTypeKeyboardRequest { get; private set; }
        public string DataTypeKeyboardResponse { get; private set; }
        public string DataTypeCapabilityResponse { get; private set; }
        public string ValueKeyboardBacklightControl { get; private set; }
        public string ValueKeyboardBacklightStatus { get; private set; }
        public string ValueKeyboardBacklightReserve { get; private set; }
        public string ValueIsCVDSP { get; private set; }
        public string ValueKeyboardBacklightLevel { get; private set; }
        public string ValueKeyboardBacklightAutoDimCapability { get; private set; }
        public string ValueKeyboardBacklightAutoDimStatus { get; private set; }
        public string ValueKeyboardBacklightTimeOut { get; private set; }
        public string ValueKeyboardBacklightTimeOutLevel { get; private set; }
        public string ValuePrimeKey { get; private set; }
        public string ValueFnLockStatus { get; private set; }
        public string ValueIntermediateDuration { get; private set; }
    }
}
