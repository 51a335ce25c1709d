using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Constants used by the contract.
    /// </summary>
    public sealed class ContractConstants
    {
        private static ContractConstants _contractConstants;

        /// <summary>
        /// Accessor property for this singleton class and instance.
        /// </summary>
        public static ContractConstants Get
        {
            get
            {
                // The instance is built on first access and the same object is returned
                // afterwards. All values are fixed here because every property has a private
                // setter.
                if (_contractConstants == null)
                {
                    // These strings are the names both sides of the contract agree on. Changing
                    // one breaks messages exchanged with components that still use the old text.
                    _contractConstants = new ContractConstants()
                    {
                        ContractName = "SystemManagement.PowerProfile",
                        ContractVersion = "1.0.0.0",

                        // Commands 

                        CommandNameGetCapability = "Get-Capability",
                        CommandNameGetPowerPlan = "Get-PowerPlan",
                        CommandNameGetPowerAgenda = "Get-PowerAgenda",
                        CommandNameGetPowerAgendaException = "Get-PowerAgendaException",
                        CommandNameGetUSBChargingMode = "Get-USBChargingMode",
                        CommandNameGetUSBChargingModeOnSystemChange = "Get-USBChargingModeOnSystemChange",
                        CommandNameSetPowerPlan = "Set-PowerPlan",
                        CommandNameSetPowerAgenda = "Set-PowerAgenda",
                        CommandNameSetPowerAgendaException = "Set-PowerAgendaException",
                        CommandNameSetUSBChargingMode = "Set-USBChargingMode",
                        CommandNameGetAllPowerPlans = "Get-AllPowerPlans",
                        CommandNameGetCiscoEnergyWiseSettings = "Get-CiscoEnergyWiseSettings",
                        CommandNameSetCiscoEnergyWiseSettings = "Set-CiscoEnergyWiseSettings",

                        // Data Type

                        DataTypeCapabilityResponse = "CapabilityResponse",
                        DataTypePowerProfileResponse = "PowerProfileResponse",
                        DataTypePowerProfileRequest = "PowerProfileRequest",
                        DataTypePowerAgendaResponse = "PowerAgendaResponse",
                        DataTypePowerAgendaRequest = "PowerAgendaRequest",
                        DataTypePowerAgendaExceptionResponse = "PowerAgendaExceptionResponse",
                        DataTypePowerAgendaExceptionRequest = "PowerAgendaExceptionRequest",
                        DataTypeAllPowerPlansResponse = "AllPowerPlansResponse",

                        // Keys 

                        KeyActivePowerPlanName = "ActivePowerPlanName",

                        KeyAction = "Action",

                        KeySupportedUSBChargingModeStatus = "Supported-USBChargingMode",
                        KeyUSBChargingModeStatus = "USBChargingMode",
                        KeyUSBRapidChargingModeStatus = "USBRapidChargingMode",
                        KeyUSBChargingInBatteryModeStatus = "USBChargingInBatteryMode",

                        KeyPowerPlan = "PowerPlan",
                        KeyPowerPlanName = "PowerPlanName",
                        KeyNewPowerPlanName = "NewPowerPlanName",
                        KeyHDDTimeoutAC = "HDDTimeoutAC",
                        KeySuspendTimeoutAC = "SuspendTimeoutAC",
                        KeyVideoTimeoutAC = "VideoTimeoutAC",
                        KeyHiberTimeoutAC = "HiberTimeoutAC",
                        KeyAmbientLightSensorSupport = "AmbientLightSensorSupport",
                        KeyPerformance = "Performance",
                        KeyTemperature = "Temperature",
                        KeyPowerUsage = "PowerUsage",
                        keyCPUSpeed = "CPUSpeed",
                        KeyBrightness = "Brightness",

                        KeyPreDefined = "PreDefined",
                        KeyFilePath = "FilePath",
                        KeyPowerButtonAction = "PowerButtonAction",
                        KeyPwdOnStandbyResume = "PasswordOnStandbyResume",
                        KeyDbcOnLockEvent = "DbcOnLockEvent",
                        KeyALSAdaptiveBrightness = "ALSAdaptiveBrightness",
                        KeyAdjustOffset = "AdjustOffset",

                        KeyPowerAgendaID = "PowerAgendaID",
                        KeyPowerAgendaName = "PowerAgendaName",
                        KeyPowerAgendaOperation = "PowerAgendaOperation",
                        KeyPowerAgendaAction = "PowerAgendaAction",
                        KeyPowerAgendaParam = "PowerAgendaParam",
                        KeyPowerAgendaRestoreParam = "PowerAgendaRestoreParam",
                        KeyPowerAgendaStartTime = "PowerAgendaStartTime",
                        KeyPowerAgendaEndTime = "PowerAgendaEndTime",
                        KeyPowerAgendaStatus = "PowerAgendaStatus",
                        KeyPowerAgendaFrequency = "PowerAgendaFrequency",
                        KeyPowerAgendaFrequencyWeeklyEvery = "FrequencyWeeklyEvery",
                        KeyPowerAgendaIsSmartShutDown = "IsSmartShutDown",

                        KeyResponseDuration = "IntermediateResponseDuration"
                    };
                }
                return _contractConstants;
            }
        }

        /// <summary>
        /// Contract Id Property
        /// </summary>
        public string ContractName { get; private set; }

        /// <summary>
        /// Contract Version Property
        /// </summary>
        public string ContractVersion { get; private set; }

        /// <summary>
        /// Command name for get capability
        /// </summary>
        public string CommandNameGetCapability { get; private set; }

        /// <summary>
        /// Command name for get power plan
        /// </summary>
        public string CommandNameGetPowerPlan { get; private set; }

        /// <summary>
        /// Command name for get power agenda
        /// </summary>
        public string CommandNameGetPowerAgenda { get; private set; }

        /// <summary>
        /// Command name for get power agenda exception
        /// </summary>
        public string CommandNameGetPowerAgendaException { get; private set; }

        /// <summary>
        /// Command name for get the USB charging mode of USB power delivery port
        /// </summary>
        public string CommandNameGetUSBChargingMode { get; private set; }

        /// <summary>
        /// Command name for get the USB charging mode on the system changing event
        /// </summary>
        public string CommandNameGetUSBChargingModeOnSystemChange { get; private set; }

        /// <summary>
        /// Command name for set power plan
        /// </summary>
        public string CommandNameSetPowerPlan { get; private set; }

        /// <summary>
        /// Command name for set power agenda
        /// </summary>
        public string CommandNameSetPowerAgenda { get; private set; }

        /// <summary>
        /// Command name for set power agenda exception
        /// </summary>
        public string CommandNameSetPowerAgendaException { get; private set; }

        /// <summary>
        /// Command name for set the USB charging mode of USB power delivery port
        /// </summary>
        public string CommandNameSetUSBChargingMode { get; private set; }

        /// <summary>
        /// Command name for set or disable the charging in battery mode on USB power delivery port
        /// </summary>
        public string CommandNameSetUSBChargingInBatteryMode { get; private set; }

        /// <summary>
        /// Command name for get all power plans, including Modern Standby settings for battery and AC
        /// </summary>
        public string CommandNameGetAllPowerPlans { get; private set; }

        /// <summary>
        /// Command name for get Cisco Enenrgy Wise Status
        /// </summary>
        public string CommandNameGetCiscoEnergyWiseSettings { get; private set; }

        /// <summary>
        /// Command name for set Cisco Enenrgy Wise Status
        /// </summary>
        public string CommandNameSetCiscoEnergyWiseSettings { get; private set; }

        /// <summary>
        /// Data type name for capability response
        /// </summary>
        public string DataTypeCapabilityResponse { get; private set; }

        /// <summary>
        /// Data type name for power profile response
        /// </summary>
        public string DataTypePowerProfileResponse { get; private set; }

        /// <summary>
        /// Data type name for power plan request
        /// </summary>
        public string DataTypePowerProfileRequest { get; private set; }

        /// <summary>
        /// Data type name for power agenda response
        /// </summary>
        public string DataTypePowerAgendaResponse { get; private set; }

        /// <summary>
        /// Data type name for power agenda request
        /// </summary>
        public string DataTypePowerAgendaRequest { get; private set; }

        /// <summary>
        /// Data type name for power agenda exception response
        /// </summary>
        public string DataTypePowerAgendaExceptionResponse { get; private set; }

        /// <summary>
        /// Data type name for power agenda exception request
        /// </summary>
        public string DataTypePowerAgendaExceptionRequest { get; private set; }

        /// <summary>
        /// Data type name for all power plans response
        /// </summary>
        public string DataTypeAllPowerPlansResponse { get; private set; }

        /// <summary>
        /// Constant for key ActivePowerPlanName
        /// </summary>
        public string KeyActivePowerPlanName { get; private set; }

        /// <summary>
        /// Constant for key Action
        /// </summary>
        public string KeyAction { get; private set; }

        /// <summary>
        /// Constant for key USBChargingMode Supported
        /// </summary>
        public string KeySupportedUSBChargingModeStatus { get; private set; }

        /// <summary>
        /// Constant for USBChargingMode status
        /// </summary>
        public string KeyUSBChargingModeStatus { get; private set; }

        /// <summary>
        /// Constant for USBRapidChargingMode status
        /// </summary>
        public string KeyUSBRapidChargingModeStatus { get; private set; }

        /// <summary>
        /// Constant for USBChargingInBatteryMode status
        /// </summary>
        public string KeyUSBChargingInBatteryModeStatus { get; private set; }

        /// <summary>
        /// Constant for key PowerPlan
        /// </summary>
        public string KeyPowerPlan { get; private set; }

        /// <summary>
        /// Constant for key PowerPlanName
        /// </summary>
        public string KeyPowerPlanName { get; private set; }

        /// <summary>
        /// Constant for key NewPowerPlanName
        /// </summary>
        public string KeyNewPowerPlanName { get; private set; }

        /// <summary>
        /// Constant for key HDDTimeoutAC
        /// </summary>
        public string KeyHDDTimeoutAC { get; private set; }

        /// <summary>
        /// Constant for key SuspendTimeoutAC
        /// </summary>
        public string KeySuspendTimeoutAC { get; private set; }

        /// <summary>
        /// Constant for key VideoTimeoutAC
        /// </summary>
        public string KeyVideoTimeoutAC { get; private set; }

        /// <summary>
        /// Constant for key HiberTimeoutAC
        /// </summary>
        public string KeyHiberTimeoutAC { get; private set; }

        /// <summary>
        /// Constant for key Performance
        /// </summary>
        public string KeyPerformance { get; private set; }

        /// <summary>
        /// Constant for key Temperature
        /// </summary>
        public string KeyTemperature { get; private set; }

        /// <summary>
        /// Constant for key Power Usage
        /// </summary>
        public string KeyPowerUsage { get; private set; }

        /// <summary>
        /// Constant for key CPU speed
        /// </summary>
        public string keyCPUSpeed { get; private set; }

        /// <summary>
        /// Constant for key Brightness
        /// </summary>
        public string KeyBrightness { get; private set; }

        /// <summary>
        /// Constant for key PowerButtonAction in Power-Saver profile
        /// </summary>
        public string KeyPowerButtonAction { get; private set; }

        /// <summary>
        /// Constant for key PasswordOnStandbyResume in Power-Saver profile
        /// </summary>
        public string KeyPwdOnStandbyResume { get; private set; }

        /// <summary>
        /// Constant for key DbcOnLockEvent in Power-Saver profile
        /// </summary>
        public string KeyDbcOnLockEvent { get; private set; }

        /// <summary>
        /// Constant for key ALSAdaptive Brightness
        /// </summary>
        public string KeyALSAdaptiveBrightness { get; private set; }

        /// <summary>
        /// Constant for key Adjsutment Offset
        /// </summary>
        public string KeyAdjustOffset { get; private set; }

        /// <summary>
        /// Constant for key Power-meter
        /// </summary>
        public string KeyPowerMeter { get; private set; }

        /// <summary>
        /// Constant for key PreDefined
        /// </summary>
        public string KeyPreDefined { get; private set; }

        /// <summary>
        /// Constant for key FilePath
        /// </summary>
        public string KeyFilePath { get; private set; }

        /// <summary>
        /// Constant for key intermediate response duration
        /// </summary>
        public string KeyResponseDuration { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaID
        /// </summary>
        public string KeyPowerAgendaID { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaName
        /// </summary>
        public string KeyPowerAgendaName { get; private set; }

        /// <summary>
        /// Constant for key PowerAgenda operation
        /// </summary>
        public string KeyPowerAgendaOperation { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaAction
        /// </summary>
        public string KeyPowerAgendaAction { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaParam
        /// </summary>
        public string KeyPowerAgendaParam { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaRestoreParam
        /// </summary>
        public string KeyPowerAgendaRestoreParam { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaStartTime
        /// </summary>
        public string KeyPowerAgendaStartTime { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaEndTime
        /// </summary>
        public string KeyPowerAgendaEndTime { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaStatus
        /// </summary>
        public string KeyPowerAgendaStatus { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaFrequency
        /// </summary>
        public string KeyPowerAgendaFrequency { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaFrequencyWeeklyEvery
        /// </summary>
        public string KeyPowerAgendaFrequencyWeeklyEvery { get; private set; }

        /// <summary>
        /// Constant for key PowerAgendaIsSmartShutDown
        /// </summary>
        public string KeyPowerAgendaIsSmartShutDown { get; private set; }

        /// <summary>
        /// Constant for key AmbientLightSensorSupport
        /// </summary>
        public string KeyAmbientLightSensorSupport { get; private set; }
    }

    /// <summary>
    /// Represents the settings of a power plan
    /// </summary>
    public sealed class PowerPlan
    {
        /// <summary>
        /// The currently selected PowerPlan's name
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string PowerName { get; set; }

        /// <summary>
        /// The currently selected PowerPlan's GUID
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string PowerPlanGuid { get; set; }

        /// <summary>
        /// This indicates if the PowerPlan is predefined value
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public PreDefinedIdType? PreDefined { get; set; }

        /// <summary>
        /// Time out for hard disk turn off
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string HDDTimeoutMinutesAC { get; set; }

        /// <summary>
        /// Time out for System to suspend
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string SuspendTimeoutMinutesAC { get; set; }

        /// <summary>
        /// Time out for System to turn off display
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string VideoTimeoutMinutesAC { get; set; }

        /// <summary>
        /// Time out for System to hibernate
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string HiberTimeoutMinutesAC { get; set; }

        /// <summary>
        /// Selected Performance Mode string 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Performance { get; set; }

        /// <summary>
        /// Selected  Thermal Mode string
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string Temperature { get; set; }

        /// <summary>
        /// Selected Power Usage string 
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string PowerUsage { get; set; }

        /// <summary>
        /// Selected CPU speed
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public CpuSpeedType? CpuSpeed { get; set; }

        /// <summary>
        /// Selected brightness string
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public string BrightNess { get; set; }

        /// <summary>
        /// Setting List of Document
        /// </summary>
        [JsonProperty("settingList")]
        [XmlArray("SettingList")]
        [XmlArrayItem("Setting", typeof(Setting))]
        public Setting[] XmlSettingListDoNotUse
        {
            get
            {
                // A new array is built on every read, so changing the returned array never alters
                // this plan. Changes must go through the typed properties or through assignment.
                List<Setting> settingList = new List<Setting>();

                // Only non-null properties produce an entry, so a partial plan sends only the
                // settings it sets.
                if (PowerName != null)
                {
                    // Entries are emitted in a fixed order, but the setter finds them by key, so
                    // their order on the wire does not matter.
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeyPowerPlan, Value = PowerName });
                }
                if (PreDefined != null)
                {
                    Setting predefinedValue = new Setting
                    {
                        Key = ContractConstants.Get.KeyPreDefined
                    };

                    // The key carries the XmlEnum name of the enum member rather than its C# name,
                    // which is the spelling the setter tries first when it reads the value back.
                    FieldInfo fieldPreDefined = typeof(PreDefinedIdType).GetRuntimeField(PreDefined.ToString());
                    XmlEnumAttribute attributePreDefined = fieldPreDefined?.GetCustomAttribute<XmlEnumAttribute>();
                    predefinedValue.Value = attributePreDefined?.Name;

                    settingList.Add(predefinedValue);
                }
                if (HDDTimeoutMinutesAC != null)
                {
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeyHDDTimeoutAC, Value = HDDTimeoutMinutesAC });
                }
                if (HiberTimeoutMinutesAC != null)
                {
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeyHiberTimeoutAC, Value = HiberTimeoutMinutesAC });
                }
                if (SuspendTimeoutMinutesAC != null)
                {
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeySuspendTimeoutAC, Value = SuspendTimeoutMinutesAC });
                }
                if (VideoTimeoutMinutesAC != null)
                {
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeyVideoTimeoutAC, Value = VideoTimeoutMinutesAC });
                }
                if (Performance != null)
                {
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeyPerformance, Value = Performance });
                }
                if (Temperature != null)
                {
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeyTemperature, Value = Temperature });
                }
                if (PowerUsage != null)
                {
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeyPowerUsage, Value = PowerUsage });
                }
                if (CpuSpeed != null)
                {
                    // The CPU speed value is the enum member's C# name from ToString.
                    settingList.Add(new Setting() { Key = ContractConstants.Get.keyCPUSpeed, Value = CpuSpeed.ToString() });
                }
                if (BrightNess != null)
                {
                    settingList.Add(new Setting() { Key = ContractConstants.Get.KeyBrightness, Value = BrightNess });
                }

                return settingList.ToArray();
            }
            // The typed properties are filled from a received key/value list. This setter is the
            // only route by which serialized data reaches them.
            set
            {
                // Each property is reset before its lookup, so a key missing from the incoming
                // list clears that property instead of keeping an older value.
                PowerName = null;
                // If a key appears more than once, FirstOrDefault takes the first entry and
                // ignores the rest.
                Setting powerName = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPowerPlan);
                if (powerName != null)
                {
                    PowerName = powerName.Value;
                }

                PreDefined = null;
                Setting preDefinedValue = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPreDefined);
                if (preDefinedValue != null)
                {
                    // Every PreDefinedIdType member is tried in turn, and the loop stops at the
                    // first name that matches.
                    var vPreDefineds = Enum.GetValues(typeof(PreDefinedIdType));
                    foreach (var item in vPreDefineds)
                    {
                        FieldInfo fieldPreDefined = typeof(PreDefinedIdType).GetRuntimeField(item.ToString());
                        XmlEnumAttribute attributePreDefined = fieldPreDefined?.GetCustomAttribute<XmlEnumAttribute>();
                        // A member without an XmlEnum attribute is matched by its C# name, so both
                        // spellings resolve to the same member when the value is read back.
                        string predefined = attributePreDefined == null ? item.ToString() : attributePreDefined.Name;
                        // The match is exact and case-sensitive after trimming the incoming value.
                        // A value that matches no member leaves PreDefined null instead of raising
                        // an error.
                        if (preDefinedValue.Value.Trim().Equals(predefined))
                        {
                            PreDefined = (PreDefinedIdType) item;
                            break;
                        }
                    }
                }

                HDDTimeoutMinutesAC = null;
                Setting hddTimeoutAC = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyHDDTimeoutAC);
                if (hddTimeoutAC != null)
                {
                    HDDTimeoutMinutesAC = hddTimeoutAC.Value;
                }

                HiberTimeoutMinutesAC = null;
                Setting hiberTimeoutAC = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyHiberTimeoutAC);
                if (hiberTimeoutAC != null)
                {
                    HiberTimeoutMinutesAC = hiberTimeoutAC.Value;
                }

                SuspendTimeoutMinutesAC = null;
                Setting suspendTimeoutAC = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeySuspendTimeoutAC);
                if (suspendTimeoutAC != null)
                {
                    SuspendTimeoutMinutesAC = suspendTimeoutAC.Value;
                }

                VideoTimeoutMinutesAC = null;
                Setting videoTimeoutAC = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyVideoTimeoutAC);
                if (videoTimeoutAC != null)
                {
                    VideoTimeoutMinutesAC = videoTimeoutAC.Value;
                }

                Performance = null;
                Setting performanceMode = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPerformance);
                if (performanceMode != null)
                {
                    Performance = performanceMode.Value;
                }

                Temperature = null;
                Setting temperaturemode = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyTemperature);
                if (temperaturemode != null)
                {
                    Temperature = temperaturemode.Value;
                }
                PowerUsage = null;
                Setting powerUsagemode = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyPowerUsage);
                if (powerUsagemode != null)
                {
                    PowerUsage = powerUsagemode.Value;
                }
                CpuSpeed = null;

                // CPU speed is matched the same way as PreDefined: the XmlEnum name first,
                // otherwise the member name, compared exactly after trimming.
                var cpuSpeedMode = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.keyCPUSpeed);
                if (cpuSpeedMode != null)
                {
                    var cpuSpeedValues = Enum.GetValues(typeof(CpuSpeedType));
                    foreach (var item in cpuSpeedValues)
                    {
                        FieldInfo cpuSpeed = typeof(CpuSpeedType).GetRuntimeField(item.ToString());
                        XmlEnumAttribute attributecpuSpeed = cpuSpeed?.GetCustomAttribute<XmlEnumAttribute>();
                        string cpuSpeedstr = attributecpuSpeed == null ? item.ToString() : attributecpuSpeed.Name;
                        if (cpuSpeedMode.Value.Trim().Equals(cpuSpeedstr))
                        {
                            CpuSpeed = (CpuSpeedType)item;
                            break;
                        }
                    }
                }


                BrightNess = null;
                Setting brightNess = value.FirstOrDefault(setting => setting.Key == ContractConstants.Get.KeyBrightness);
                if (brightNess != null)
                {
                    BrightNess = brightNess.Value;
                }
            }
        }
    }

    /// <summary>
    /// Represents single capability key value pair.
    /// </summary>
    public sealed class Capability
    {
        /// <summary>
        /// Key and Value start as empty strings rather than null, so an object created without both
        /// fields set still serializes as strings.
        /// </summary>
        public Capability()
        {
            this.Key = string.Empty;
            this.Value = string.Empty;
        }

        /// <summary>
        /// Key property.
        /// </summary>
        [JsonProperty("key")]
        [XmlAttribute("key")]
        public string Key { get; set; }

        /// <summary>
        /// Value property.
        /// </summary>
        [JsonProperty("value")]
        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>
    /// Represents Capability response.
    /// </summary>
    public sealed class CapabilityResponse
    {
        /// <summary>
        /// Capabilities of the Device.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public CapabilityType Capabilities { get; set; }

        /// <summary>
        /// List of Supported Capability types
        /// </summary>
        [JsonProperty("capabilityList")]
        [XmlArray("CapabilityList")]
        [XmlArrayItem("Capability", typeof(Capability))]
        public Capability[] XmlCapabilityListDoNotUse
        {
            // Each flag set in Capabilities becomes one key/value entry, using the member's
            // XmlEnum name when it has one.
            get
            {
                List<Capability> capabilityList = new List<Capability>();
                foreach (var capabilities in Enum.GetValues(typeof(CapabilityType)))
                {
                    // A member is listed when it shares any bit with Capabilities. A zero-valued
                    // member can never pass this test, so it is never emitted.
                    if ((Capabilities & (CapabilityType)capabilities) != 0)
                    {
                        FieldInfo fieldCapability = typeof(CapabilityType).GetRuntimeField(capabilities.ToString());
                        XmlEnumAttribute attributeCapability = fieldCapability?.GetCustomAttribute<XmlEnumAttribute>();
                        string capability = attributeCapability == null ? capabilities.ToString() : attributeCapability.Name;
                        // Every listed capability is sent with the value "true". Absent
                        // capabilities are omitted rather than sent as "false".
                        capabilityList.Add(new Capability() { Key = capability.ToString(), Value = bool.TrueString.ToLowerInvariant() });
                    }
                }
                return capabilityList.ToArray();
            }
            // The flags are rebuilt from the received key/value pairs. Each entry's key is
            // compared against every CapabilityType member.
            set
            {
                // A null list is rejected here. An empty list is accepted and means no
                // capabilities.
                if (value == null)
                {
                    throw new ArgumentNullException($"{nameof(this.XmlCapabilityListDoNotUse)}");
                }
                // An empty list resets the flags to None, the same result the loop below would
                // reach.
                if (value.Count() <= 0)
                {
                    Capabilities = CapabilityType.None;
                }
                else
                {
                    // Start from None so the received list fully replaces the previous flags
                    // instead of merging with them.
                    this.Capabilities = CapabilityType.None;
                    Array capabilitieValues = Enum.GetValues(typeof(CapabilityType));
                    foreach (Capability capability in value)
                    {
                        foreach (var item in capabilitieValues)
                        {
                            FieldInfo fieldCapability = typeof(CapabilityType).GetRuntimeField(item.ToString());
                            XmlEnumAttribute attributeCapability = fieldCapability?.GetCustomAttribute<XmlEnumAttribute>();
                            string capabilitieValue = attributeCapability == null ? item.ToString() : attributeCapability.Name;
                            // Keys that match no CapabilityType member are ignored. Entries are
                            // applied in list order, so the last entry for a key decides its bit.
                            if (capability.Key == capabilitieValue)
                            {
                                // Only the exact lowercase strings "true" and "false" change the
                                // flags. Any other value, such as "True" or "1", leaves the flags
                                // as they are.
                                if (capability.Value == bool.TrueString.ToLowerInvariant())
                                {
                                    this.Capabilities |= (CapabilityType)item;
                                }
                                else if (capability.Value == bool.FalseString.ToLowerInvariant())
                                {
                                    // Clearing a bit lets a later "false" entry undo an earlier
                                    // "true" for the same key. For example, 0b0110 with a member
                                    // of 0b0010 becomes 0b0100.
                                    this.Capabilities &= (CapabilityType)(~(int)((CapabilityType)item));
                                }
                                break;
                            }
                        }
                    }
                }
                return;
            }
        }
    }
}
