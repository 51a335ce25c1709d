using System;

namespace HeartbeatMetrics.Model.ThinkKBDManager
{
    public class KBDManagerContractConstants
    {
        /// <summary>
        /// Cache for Get; it stays null until the first read.
        /// </summary>
        static KBDManagerContractConstants _contractConstants;
        /// <summary>
        /// First access assigns the new instance through ?? and later accesses return the cached
        /// one; no lock is taken, so simultaneous first reads can each build an instance, all
        /// holding identical strings.
        /// </summary>
        public static KBDManagerContractConstants Get => _contractConstants ??
                                                    (_contractConstants = new KBDManagerContractConstants
                                                    {
                                                        ContractName = "SystemManagement.KBDManager",
                                                        ContractVersion = "1.0.0.0",
                                                        CommandNameGetCapabilities = "Get-Capability",
                                                        CommandNameSetKBDManagerSettings = "Set-KBDManagerSettings",
                                                        CommandNameSetKBDManagerSettingsLong = "Set-KBDManagerSettingsLong",
                                                        CommandNameSetKBDManagerSettingsIM = "Get-KBDManagerSettingsIM",
                                                        CommandNameGetKBDManagerSettings = "Get-KBDManagerSettings",
                                                        CommandNameDeleteUserDefinedKeyApplication = "Delete-UserDefinedKeyApplication",
                                                        CommandNameRestartMachine = "RestartMachine",
                                                        CommandNameInitialize = "Initialize",
                                                        CommandNameStartSpecialKeyMonitor = "StartSpecialKeyMonitor",
                                                        CommandNameEndSpecialKeyMonitor = "EndSpecialKeyMonitor",
                                                        DataTypeCapabilityResponse = "CapabilityResponse",
                                                        DataTypeKBDManagerRequest = "KBDManagerSettingsRequest",
                                                        DataTypeKBDManagerResponse = "KBDManagerSettingsResponse",
                                                        DataTypeCommonResponse = "CommonResponse",
                                                        PrimaryFunction = "PrimaryFunction",
                                                        KBDLayoutName = "KBDLayoutName",
                                                        KBDMachineType = "KBDMachineType",
                                                        FnStickKey = "FnStickKey",
                                                        FnLock = "FnLock",
                                                        FnCtrlSwap = "FnCtrlSwap",
                                                        FnAsCtrl = "FnAsCtrl",
                                                        KeyboardMap = "KeyboardMap",
                                                        AppSelect = "AppSelect",
                                                        Type = "Type",
                                                        KbdHiddenKeyBackLight = "KbdHiddenKeyBackLight",
                                                        KbdHiddenKeyMagnifier = "KbdHiddenKeyMagnifier",
                                                        KbdHiddenKeyPrivacyFilter = "KbdHiddenKeyPrivacyFilter",
                                                        KbdHiddenKeyPerformanceMode = "KbdHiddenKeyPerformanceMode",
                                                        WindowHandle = "WindowHandle",
                                                        UserDefinedKey = "UserDefinedKey",
                                                        UserDefinedKeyType = "UserDefinedKeyType",
                                                        UserDefinedKeyActionType = "UserDefinedKeyActionType",
                                                        UserDefinedKeyApplicationFileName = "LAUNCH_APPLICATION_FILE",
                                                        UserDefinedKeyApplicationFileID = "LAUNCH_APPLICATION_FILE_ID",
                                                        UserDefinedKeyWebURL = "OPEN_WEB",
                                                        UserDefinedKeyKeySequence = "SEND_KEY_SEQUENCE",
                                                        UserDefinedKeyText = "INPUT_TEXT",
                                                        IntermediateDuration = "IntermediateResponseDuration",
                                                        Select = "Select",
                                                        UnSelect = "UnSelect",
                                                        CommandNamePrivacyGetCapabilities = "Get-PrivacyGuardCapability",
                                                        CommandNameSetPrivacyGuardSettings = "Set-PrivacyGuardSettings",
                                                        CommandNameSetPrivacyGuardSettingsIM = "Get-PrivacyGuardSettingsIM",
                                                        CommandNameGetPrivacyGuardSettings = "Get-PrivacyGuardSettings",
                                                        DataTypePrivacyGuardRequest = "PrivacyGuardSettingsRequest",
                                                        DataTypePrivacyGuardResponse = "PrivacyGuardSettingsResponse",
                                                        PrivacyGuard = "PrivacyGuard",
                                                        PrivacyGuardOnPassword = "PrivacyGuardOnPassword",
                                                    }
                                                    );

        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }
        /// <summary>
        /// Holds "Get-Capability", the same text the power and vision-protection contracts use for
        /// their capability commands.
        /// </summary>
        public string CommandNameGetCapabilities { get; private set; }
        public string CommandNameGetKBDManagerSettings { get; private set; }
        public string CommandNameSetKBDManagerSettings { get; private set; }
        public string CommandNameSetKBDManagerSettingsLong { get; private set; }
        /// <summary>
        /// Holds "Get-KBDManagerSettingsIM", which starts with Get- despite the Set in the property
        /// name; the string is what gets sent, so match commands by value, not by property name.
        /// </summary>
        public string CommandNameSetKBDManagerSettingsIM { get; private set; }
        public string CommandNameDeleteUserDefinedKeyApplication { get; private set; }
        /// <summary>
        /// RestartMachine, Initialize and the two special-key monitor commands have no verb-hyphen
        /// prefix; each value equals the property name without CommandName.
        /// </summary>
        public string CommandNameRestartMachine { get; private set; }
        public string CommandNameInitialize { get; private set; }
        public string CommandNameStartSpecialKeyMonitor { get; private set; }
        public string CommandNameEndSpecialKeyMonitor { get; private set; }
        public string CommandNameWasSpecialKeyPressed { get; private set; }
        /// <summary>
        /// DataTypeKBDManagerResponse is "KBDManagerSettingsResponse", which is not the name of the
        /// SettingsResponse class in this namespace, while DataTypeCapabilityResponse does equal
        /// the CapabilityResponse class name.
        /// </summary>
        public string DataTypeCommonResponse { get; private set; }
        public string DataTypeKBDManagerRequest { get; private set; }
        public string DataTypeKBDManagerResponse { get; private set; }
        public string DataTypeCapabilityResponse { get; private set; }
        /// <summary>
        /// The privacy-guard group has its own capability command "Get-PrivacyGuardCapability" and
        /// its own request and response types; CommandNameSetPrivacyGuardSettingsIM likewise holds
        /// a Get- string, "Get-PrivacyGuardSettingsIM".
        /// </summary>
        public string CommandNamePrivacyGetCapabilities { get; private set; }
        public string CommandNameGetPrivacyGuardSettings { get; private set; }
        public string CommandNameSetPrivacyGuardSettings { get; private set; }
        public string CommandNameSetPrivacyGuardSettingsIM { get; private set; }
        public string DataTypePrivacyGuardRequest { get; private set; }
        public string DataTypePrivacyGuardResponse { get; private set; }
        /// <summary>
        /// PrivacyGuard and PrivacyGuardOnPassword are setting keys whose values equal their
        /// property names.
        /// </summary>
        public string PrivacyGuard { get; private set; }
        public string PrivacyGuardOnPassword { get; private set; }
        /// <summary>
        /// From here down to UnSelect, each property holds its own name as its value. The
        /// exceptions are the five UserDefinedKey action entries, which use upper-case action
        /// names, and IntermediateDuration, which holds "IntermediateResponseDuration".
        /// </summary>
        public string PrimaryFunction { get; private set; }
        public string KBDLayoutName { get; private set; }
        public string KBDMachineType { get; private set; }
        /// <summary>
        /// The four KbdHiddenKey keys spell Kbd in mixed case, unlike KBDLayoutName and
        /// KBDMachineType.
        /// </summary>
        public string KbdHiddenKeyBackLight { get; private set; }
        public string KbdHiddenKeyMagnifier { get; private set; }
        public string KbdHiddenKeyPrivacyFilter { get; private set; }
        public string KbdHiddenKeyPerformanceMode { get; private set; }
        public string FnStickKey { get; private set; }
        public string FnLock { get; private set; }
        public string FnCtrlSwap { get; private set; }
        public string FnAsCtrl { get; private set; }
        public string Type { get; private set; }
        public string KeyboardMap { get; private set; }
        public string AppSelect { get; private set; }
        public string UserDefinedKey { get; private set; }
        public string UserDefinedKeyType { get; private set; }
        public string UserDefinedKeyActionType { get; private set; }
        /// <summary>
        /// These action names are LAUNCH_APPLICATION_FILE, LAUNCH_APPLICATION_FILE_ID, OPEN_WEB,
        /// SEND_KEY_SEQUENCE and INPUT_TEXT, written in upper case with underscores, unlike every
        /// other key here.
        /// </summary>
        public string UserDefinedKeyApplicationFileName { get; private set; }
        public string UserDefinedKeyApplicationFileID { get; private set; }
        public string UserDefinedKeyWebURL { get; private set; }
        public string UserDefinedKeyKeySequence { get; private set; }
        public string UserDefinedKeyText { get; private set; }
        public string WindowHandle { get; private set; }
        /// <summary>
        /// This is the same string as the power contract's KeyResponseDuration.
        /// </summary>
        public string IntermediateDuration { get; private set; }
        public string Select { get; private set; }
        public string UnSelect { get; private set; }
    }
}
