/*
 * Provides the APS contract's fixed strings as one lazily created shared instance: the contract
 * name and version, command names, data-type names and setting key texts. Every property has a
 * private setter, and the only place that sets them is the object initializer inside Get. As a
 * result, the values cannot change after creation, and callers read them as
 * APSContractConstants.Get.Name-style lookups.
 */
namespace Evritra.Modern.Contracts.APS
{
    /// <summary>
    /// Helper class to singleton all contract's Constant
    /// </summary>
    public class APSContractConstants
    {
        /// <summary>
        /// Null until the first read of Get, after which it holds the cached instance for the life
        /// of the process.
        /// </summary>
        private static APSContractConstants _contractConstants;
        public static APSContractConstants Get
        {
            get
            {
                // The ?? assignment builds the object on the first read and returns the same
                // instance on later reads. There is no locking, so two threads making the first
                // read at the same moment can each build an instance, though with identical
                // values.
                return _contractConstants ?? (_contractConstants = new APSContractConstants
                {
                    ContractName = "SystemManagement.APS",
                    ContractVersion = "1.0.0.0",
                    CommandNameGetCapabilities = "Get-Capability",
                    CommandNameSetAPSSettings = "Set-APSSetting",
                    CommandNameGetAPSSettings = "Get-APSSetting",
                    CommandNameSendSnoozeCommand = "Send-SnoozeCommand",
                    CommandNameLaunchCPLCommand = "Run-CPLCommand",
                    CommandNameGetShockStatus = "Get-ShockStatus",
                    CommandNameUnloadDriverDLL = "UnloadAPSDriver",
                    DataTypeCapabilityResponse = "CapabilityResponse",
                    DataTypeAPSRequest = "APSSettingsRequest",
                    DataTypeAPSResponse = "APSSettingsResponse",
                    DataTypeCommonResponse = "CommonResponse",
                    szIsAPSInstalled = "IsAPSInstalled",
                    szSensorStatus = "SensorStatus",
                    szPenAbility = "PenAbility",
                    szTouchAbility = "TouchAbility",
                    szPSensorAbility = "PSensorAbility",
                    szNumberofHDDs = "HDD",
                    szIsAPSEnabled = "IsAPSEnabled",
                    szSensitivityRange = "SensitivityRange",
                    szSensitivitySetting = "ManualSensitivitySetting",
                    szAutoDisable = "AutoDisable",
                    szSnoozeSetting = "SnoozeSetting",
                    szSnoozeTime = "SnoozeTime",
                    szPenSetting = "PenSetting",
                    szPenDelayTime = "PenDelayTime",
                    szTouchSetting = "TouchSetting",
                    szPSensorSetting = "PSensorSetting",
                    szShockStatus = "ShockStatus",
                    szPrevShockStatus = "PrevShockStatus"
                });
            }
        }

        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        /// <summary>
        /// Command names are the text values, and they do not always follow the property names. For
        /// example, CommandNameLaunchCPLCommand is "Run-CPLCommand".
        /// </summary>
        public string CommandNameGetCapabilities { get; private set; }
        public string CommandNameGetAPSSettings { get; private set; }
        public string CommandNameSetAPSSettings { get; private set; }
        public string CommandNameSendSnoozeCommand { get; private set; }
        public string CommandNameLaunchCPLCommand { get; private set; }
        public string CommandNameGetShockStatus { get; private set; }
        /// <summary>
        /// Unlike the other commands, this value has no verb-hyphen form; it is "UnloadAPSDriver".
        /// </summary>
        public string CommandNameUnloadDriverDLL { get; private set; }
        /// <summary>
        /// The data-type strings equal the class names CommonResponse, APSSettingsRequest,
        /// APSSettingsResponse and CapabilityResponse declared in this namespace.
        /// </summary>
        public string DataTypeCommonResponse { get; private set; }
        public string DataTypeAPSRequest { get; private set; }
        public string DataTypeAPSResponse { get; private set; }
        public string DataTypeCapabilityResponse { get; private set; }
        /// <summary>
        /// Key texts do not always echo the property name. For example, szNumberofHDDs is "HDD" and
        /// szSensitivitySetting is "ManualSensitivitySetting".
        /// </summary>
        public string szIsAPSInstalled { get; private set; }
        public string szSensorStatus { get; private set; }
        public string szPenAbility { get; private set; }
        public string szTouchAbility { get; private set; }
        public string szPSensorAbility { get; private set; }
        public string szNumberofHDDs { get; private set; }
        public string szIsAPSEnabled { get; private set; }
        public string szSensitivityRange { get; private set; }
        public string szSensitivitySetting { get; private set; }
        public string szAutoDisable { get; private set; }
        public string szSnoozeSetting { get; private set; }
        public string szSnoozeTime { get; private set; }
        public string szPenSetting { get; private set; }
        public string szPenDelayTime { get; private set; }
        public string szTouchSetting { get; private set; }
        public string szPSensorSetting { get; private set; }
        /// <summary>
        /// ShockStatus and PrevShockStatus are separate keys, so current and previous states can
        /// appear together.
        /// </summary>
        public string szShockStatus { get; private set; }
        public string szPrevShockStatus { get; private set; }
    }
}
