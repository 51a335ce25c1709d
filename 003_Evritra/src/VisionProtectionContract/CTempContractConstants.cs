namespace VisionProtectionContract
{
    public class CTempContractConstants
    {
        /// <summary>
        /// Cache for Get; it stays null until the first read.
        /// </summary>
        static CTempContractConstants _contractConstants;
        /// <summary>
        /// The ?? assignment builds the instance on first access only; with no lock, simultaneous
        /// first reads can each build one, all holding the same strings.
        /// </summary>
        public static CTempContractConstants Get => _contractConstants ??
                                                     (_contractConstants = new CTempContractConstants
                                                     {
                                                         ContractName = "SystemManagement.VisionProtection",
                                                         ContractVersion = "2.0.0.0",
                                                         CommandNameGetCapability = "Get-Capability",
                                                         CommandNameGetSettings = "Get-CTempSettings",
                                                         CommandNameSetSettings = "Set-CTempSettings",
                                                         CommandNameGetSettingsOnSystemChange = "Get-CTempSettingsOnSystemChange",
                                                         DataTypeCapabilityResponse = "CapabilityResponse",
                                                         DataTypeCTempRequest = "CTempSettingsRequest",
                                                         DataTypeCTempResponse = "CTempSettingsResponse",
                                                         VarEyeModeState = "EyeModeState",
                                                         VarMyScheduleState = "MyScheduleState",
                                                         VarInSchedule = "InSchedule",
                                                         VarSunriseTime = "SunriseTime",
                                                         VarSunsetTime = "SunsetTime",
                                                         VarColorTemperature = "ColorTemperature",
                                                         VarIsReset = "IsReset",
                                                         VarOsVersion = "OsVersion",
                                                         CommandNameGetCallBack = "Get-CallBack",
                                                         VarIsScheduled = "IsScheduled",
                                                         VarIsOneTime = "IsOneTime",
                                                         VarStartTime = "StartTime",
                                                         VarEndTime = "EndTime",
                                                         VarNighttimeKelvin = "NighttimeKelvin",
                                                         VarFeatureSupported = "FeatureSupported",
                                                         VarErrorCode = "ErrorCode",
                                                         VarInitialRGB = "InitialRGB",
                                                         VarInitialCT = "InitialCT",
                                                         VarToastNum = "ToastNum",
                                                         VarEnabledDay = "EnabledDay",
                                                         VarMetricsDay = "MetricsDay",
                                                         VarMetricsNight = "MetricsNight",
                                                         VarDuration = "Duration",
                                                         VarUserActionforOneTime = "UserActionforOneTime",
                                                         VardtEnd = "dtEnd",
                                                         VardtStart = "dtStart",
                                                         VardtInit = "dtInit",
                                                         VarTotalNum = "TotalNum"
                                                     }
                                                     );

        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        /// <summary>
        /// The capability, get-settings and set-settings commands follow a verb-hyphen form;
        /// CommandNameGetCapability is "Get-Capability", the same text the power and KBDManager
        /// contracts use.
        /// </summary>
        public string CommandNameGetCapability { get; private set; }
        public string CommandNameGetSettings { get; private set; }
        public string CommandNameSetSettings { get; private set; }
        /// <summary>
        /// The on-system-change variant and CommandNameGetCallBack ("Get-CallBack") are commands
        /// separate from the plain get and set.
        /// </summary>
        public string CommandNameGetSettingsOnSystemChange { get; private set; }
        public string CommandNameGetCallBack { get; private set; }
        public string DataTypeCapabilityResponse { get; private set; }
        public string DataTypeCTempRequest { get; private set; }
        public string DataTypeCTempResponse { get; private set; }
        /// <summary>
        /// Every Var property holds its own name without the Var prefix, keeping the original
        /// casing, so VarUserActionforOneTime is "UserActionforOneTime" and VardtStart is
        /// "dtStart".
        /// </summary>
        public string VarEyeModeState { get; private set; }
        public string VarMyScheduleState { get; private set; }
        public string VarInSchedule { get; private set; }
        public string VarSunsetTime { get; private set; }
        public string VarSunriseTime { get; private set; }
        public string VarColorTemperature { get; private set; }
        public string VarIsReset { get; private set; }
        public string VarOsVersion { get; private set; }
        public string VarIsScheduled { get; private set; }
        public string VarIsOneTime { get; private set; }
        public string VarStartTime { get; private set; }
        public string VarEndTime { get; private set; }
        public string VarNighttimeKelvin { get; private set; }
        public string VarFeatureSupported { get; private set; }
        public string VarEnabledDay { get; private set; }
        public string VarMetricsDay { get; private set; }
        public string VarMetricsNight { get; private set; }
        /// <summary>
        /// VarErrorCode is "ErrorCode", the same text as the power contract's KeyErrorCode.
        /// </summary>
        public string VarErrorCode { get; private set; }
        public string VarInitialRGB { get; private set; }
        public string VarInitialCT { get; private set; }
        public string VarToastNum { get; private set; }
        public string VarDuration { get; private set; }
        public string VarUserActionforOneTime { get; private set; }
        /// <summary>
        /// The dt-prefixed keys start with a lower-case letter, unlike the other keys.
        /// </summary>
        public string VardtEnd { get; private set; }
        public string VardtStart { get; private set; }
        public string VardtInit { get; private set; }
        public string VarTotalNum { get; private set; }
    }
}
