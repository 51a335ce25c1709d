/*
 * Defines the SmartSense capability and error-code response shapes, plus a lazily built object
 * that holds every command name, data type name and setting key string the contract uses. Callers
 * read the strings through SmartSenseContractConstants.Get; the first access builds one shared
 * instance with an object initializer, and later accesses return that same object. All of its
 * properties have private setters, so the values can only be assigned inside the class and stay
 * fixed once built. CapabilityResponse and Capability give their content defaults, so a freshly
 * made response serializes without null entries.
 */
namespace Evritra.Modern.Contracts.SmartSense
{
    /// <summary>
    /// Wraps capabilities in a CapabilityList element of Capability items for XML, and uses the
    /// same name for JSON.
    /// </summary>
    public class CapabilityResponse
    {
        #region XML
        [Newtonsoft.Json.JsonProperty("CapabilityList")]
        [System.Xml.Serialization.XmlArray("CapabilityList")]
        [System.Xml.Serialization.XmlArrayItem("Capability", typeof(Capability))]
        public System.Collections.Generic.List<Capability> CapabilityList { get; set; }
        #endregion XML

        /// <summary>
        /// Starts with an empty list rather than null, so callers can add items at once and an
        /// empty response still writes the wrapper element.
        /// </summary>
        public CapabilityResponse()
        {
            CapabilityList = new System.Collections.Generic.List<Capability>();
        }
    }

    /// <summary>
    /// One capability, with its key as an XML attribute and its value as the element text, for
    /// example the HumanPresenceDetection key named in the initializer below.
    /// </summary>
    public class Capability
    {
        #region XML
        [Newtonsoft.Json.JsonProperty("key")]
        [System.Xml.Serialization.XmlAttribute("key")]
        public string Key { get; set; }

        [Newtonsoft.Json.JsonProperty("value")]
        [System.Xml.Serialization.XmlText]
        public string Value { get; set; }
        #endregion XML

        public Capability()
        {
            Key = string.Empty;
            // bool.ToString gives "False", so an unset capability's text reads back as false when
            // parsed as a boolean.
            Value = false.ToString();
        }
    }

    public class CommonResponse
    {
        #region XML
        /// <summary>
        /// Despite its name, this property carries the error code, written as an ErrorCode
        /// attribute in XML and an ErrorCode key in JSON.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ErrorCode")]
        [System.Xml.Serialization.XmlAttribute("ErrorCode")]
        public string Value { get; set; }
        #endregion XML

        public CommonResponse()
        {
        }
    }

    /// <summary>
    /// Contract Constants class
    /// </summary>
    public sealed class SmartSenseContractConstants
    {
        #region Singleton
        /// <summary>
        /// Backing field for the shared instance; it stays null until Get is first read.
        /// </summary>
        private static SmartSenseContractConstants _contractConstants;

        /// <summary>
        /// Get Contract Constants Singleton
        /// </summary>
        public static SmartSenseContractConstants Get
        {
            get
            {
                // The first read builds the instance. The check has no lock, so concurrent first
                // reads can each build one, though every instance holds the same strings.
                if (_contractConstants == null)
                {
                    // All constants should be placed in this class with access to this list of constants.
                    // Do not enter constants into any other class.
                    _contractConstants = new SmartSenseContractConstants
                    {
                        #region Common contract constants
                        ContractName = "SystemManagement.SmartSense",
                        ContractVersion = "1.0.0.0",
                        CommnadGetCapabilityes = "Get-Capability",
                        DataTypeSmartSenseResult = "SmartSenseSettingsResponse",
                        DataTypeSmartSenseRequest = "SmartSenseSettingsRequest",
                        DataTypeCommonResponse = "CommonResponse",
                        DataTypeCapabilityResponse = "CapabilityResponse",
                        #endregion

                        #region SmartSense constants
                        CommandNameGetSmartSenseSetting = "Get-SmartSenseSetting",
                        CommandNameSetSmartSenseSetting = "Set-SmartSenseSetting",
                        CommandNameGetNeverMode = "Get-NeverMode",
                        CommandNameOpenControlPanel = "OpenControlPanel",
                        CommandNameGetAutoKBDBacklight = "Get-AutoKBDBacklight",
                        CommandNameAutoKBDLightIM = "Get-AutoKBDLightIM",

                        szSmartSenseFeature = "SmartSenseFeature",
                        szIsSmartSenseEnabled = "IsSmartSenseEnabled",
                        szWalkingMode = "WalkingMode",
                        szBrowsingMode = "BrowsingMode",
                        szBrowsingModeTime = "BrowsingModeTime",
                        szFacedownMode = "FacedownMode",
                        szNeverMode = "NeverMode",
                        szHPD = "HPDSetting",
                        szHPDCapability = "HumanPresenceDetection", //Capability key from get-capability
                        szControlPanel = "OpenControlPanel",
                        szAutoKeyboardBacklightControl = "AutoKeyboardBacklightControl",
                        szAutoModeEnabled = "IsAutoModeEnabled",
                        szAutoModeOn = "IsAutoModeOn",
                        #endregion

                        #region IC constants
                        CommandNameGetICSetting = "Get-IntelligentCoolingSetting",
                        CommandNameSetICSetting = "Set-IntelligentCoolingSetting",
                        CommandNamePSCMonitor = "Monitor-PSCState",

                        szDYTCVersion = "DYTCVersion",
                        szIsITSSvcRunning = "ITSSvcRunning",
                        szIsPMDrvInstalled = "PMDrvInstalled",
                        szIsEMDrvInstalled = "EMDrvInstalled",
                        szSTD = "STD",
                        szCQL = "CQL",
                        szTIO = "TIO",
                        szMYH = "MYH",
                        szSTP = "STP",
                        szCQH = "CQH",
                        szDCC = "DCC",
                        szSFN = "SFN",
                        szDMC = "DMC",
                        szFHP = "FHP",
                        szIFC = "IFC",
                        szMMC = "MMC",
                        szMSC = "MSC",
                        szPSC = "PSC",
                        szAutomatic = "Auto",
                        szOptimized = "Optimized",
                        szCool = "Cool",
                        szPerformance = "Performance",
                        szTablet = "Tablet",
                        szTent = "Tent",
                        szLayflat = "Layflat",
                        szToast = "Toast",
                        #endregion

                        #region HPD Constants
                        CommandName_GetHPDSettings = "Get-HPDSettings",
                        CommandName_SetHPDSetting = "Set-HPDSetting",

                        CommandName_GetHPDAdvancedSettings = "Get-HPDAdvancedSettings",
                        CommandName_SetHPDAdvancedSetting = "Set-HPDAdvancedSetting",

                        CommandName_GetSystemDisplayOFFTime = "Get-SystemDisplayOFFTime",

                        szApproach = "Approach",
                        szApproachDistance = "ApproachDistance",
                        szPresentLeave = "PresentLeave",
                        szLeaveWait = "LeaveWait",
                        szDisplayTimer = "DisplayTimer",
                        szFacialFeatureRegistered = "FacialFeatureRegistered",

                        szVideoPause = "Video",
                        szCameraDetectAssistCapability = "CameraDetectCapability",//Capability key from get-capability
                        szCameraDetectAssist = "CameraDetect",
                        szAutoAdjustDistance = "AutoAdjust",
                        #endregion
                    };
                }

                // Later reads return the cached object, so every caller sees the same property
                // values.
                return _contractConstants;
            }
        }
        #endregion

        #region Common Constants
        /// <summary>
        /// Gets the string value of the contract name.
        /// </summary>
        public string ContractName { get; private set; }

        /// <summary>
        /// Gets the string value of the contract version.
        /// </summary>
        public string ContractVersion { get; private set; }

        /// <summary>
        /// Command name for the capability query; the initializer marks szHPDCapability and
        /// szCameraDetectAssistCapability as keys from its result.
        /// </summary>
        public string CommnadGetCapabilityes { get; private set; }

        /// <summary>
        /// These hold the exact names of the SmartSenseSettingsResponse and
        /// SmartSenseSettingsRequest classes.
        /// </summary>
        public string DataTypeSmartSenseResult { get; private set; }
        public string DataTypeSmartSenseRequest { get; private set; }

        /// <summary>
        /// Like the two above, this and DataTypeCapabilityResponse hold their class names,
        /// CommonResponse and CapabilityResponse.
        /// </summary>
        public string DataTypeCommonResponse { get; private set; }

        public string DataTypeCapabilityResponse { get; private set; }
        #endregion

        #region SmartSense constants
        /// <summary>
        /// Command names for reading and writing SmartSense settings and for the never mode,
        /// control panel and keyboard backlight queries; CommandNameAutoKBDLightIM holds a Get-
        /// prefixed value although its property name has no Get.
        /// </summary>
        public string CommandNameGetSmartSenseSetting { get; private set; }
        public string CommandNameSetSmartSenseSetting { get; private set; }
        public string CommandNameGetNeverMode { get; private set; }
        public string CommandNameOpenControlPanel { get; private set; }
        public string CommandNameGetAutoKBDBacklight { get; private set; }
        public string CommandNameAutoKBDLightIM { get; private set; }

        /// <summary>
        /// Setting keys for SmartSense payloads. szHPD holds HPDSetting while szHPDCapability holds
        /// HumanPresenceDetection, so the two are not interchangeable.
        /// </summary>
        public string szSmartSenseFeature { get; private set; }
        public string szIsSmartSenseEnabled { get; private set; }
        public string szWalkingMode { get; private set; }
        public string szFacedownMode { get; private set; }
        public string szNeverMode { get; private set; }
        public string szHPD { get; private set; }
        public string szHPDCapability { get; private set; }
        /// <summary>
        /// szControlPanel has the same value as CommandNameOpenControlPanel, OpenControlPanel, so
        /// one string serves as both a key and a command name.
        /// </summary>
        public string szControlPanel { get; private set; }
        public string szBrowsingMode { get; private set; }
        public string szBrowsingModeTime { get; private set; }
        public string szAutoKeyboardBacklightControl { get; private set; }
        public string szAutoModeEnabled { get; private set; }
        public string szAutoModeOn { get; private set; }
        #endregion

        #region IC constants
        /// <summary>
        /// Command names for reading and writing the IntelligentCoolingSetting group and for PSC
        /// state monitoring.
        /// </summary>
        public string CommandNameGetICSetting { get; private set; }
        public string CommandNameSetICSetting { get; private set; }
        public string CommandNamePSCMonitor { get; private set; }

        /// <summary>
        /// Status keys whose values drop the Is prefix of their property names: szIsITSSvcRunning
        /// holds ITSSvcRunning, and the two driver keys follow the same pattern.
        /// </summary>
        public string szDYTCVersion { get; private set; }
        public string szIsITSSvcRunning { get; private set; }
        public string szIsPMDrvInstalled { get; private set; }
        public string szIsEMDrvInstalled { get; private set; }
        /// <summary>
        /// Short keys whose values equal the property name without the sz prefix; for example,
        /// szSTD holds STD.
        /// </summary>
        public string szSTD { get; private set; }
        public string szCQL { get; private set; }
        public string szTIO { get; private set; }
        public string szMYH { get; private set; }
        public string szSTP { get; private set; }
        public string szCQH { get; private set; }
        public string szDCC { get; private set; }
        public string szSFN { get; private set; }
        public string szDMC { get; private set; }
        public string szFHP { get; private set; }
        public string szIFC { get; private set; }
        public string szMMC { get; private set; }
        public string szMSC { get; private set; }
        public string szPSC { get; private set; }
        /// <summary>
        /// Mode names; szAutomatic is the exception, since its value, Auto, is shorter than its
        /// property name.
        /// </summary>
        public string szAutomatic { get; private set; }
        public string szOptimized { get; private set; }
        public string szCool { get; private set; }
        public string szPerformance { get; private set; }
        /// <summary>
        /// szTablet through szToast likewise hold their names without the sz prefix.
        /// </summary>
        public string szTablet { get; private set; }
        public string szTent { get; private set; }
        public string szLayflat { get; private set; }
        public string szToast { get; private set; }
        #endregion

        #region HPD Constants
        /// <summary>
        /// HPD command names come in get and set pairs, with each set name singular where its get
        /// name is plural, for example Get-HPDSettings with Set-HPDSetting.
        /// </summary>
        public string CommandName_GetHPDSettings { get; private set; }
        public string CommandName_SetHPDSetting { get; private set; }

        public string CommandName_GetHPDAdvancedSettings { get; private set; }
        public string CommandName_SetHPDAdvancedSetting { get; private set; }

        /// <summary>
        /// A read-only query; no matching set command is defined here.
        /// </summary>
        public string CommandName_GetSystemDisplayOFFTime { get; private set; }

        /// <summary>
        /// szApproach through szFacialFeatureRegistered hold their property names without the sz
        /// prefix.
        /// </summary>
        public string szApproach { get; private set; }
        public string szApproachDistance { get; private set; }
        public string szPresentLeave { get; private set; }
        public string szLeaveWait { get; private set; }
        public string szDisplayTimer { get; private set; }
        public string szFacialFeatureRegistered { get; private set; }
        /// <summary>
        /// szVideoPause holds Video and szAutoAdjustDistance holds AutoAdjust, so these keys do not
        /// follow their property names.
        /// </summary>
        public string szVideoPause { get; private set; }
        /// <summary>
        /// This capability key is kept separate from szCameraDetectAssist, which holds
        /// CameraDetect.
        /// </summary>
        public string szCameraDetectAssistCapability { get; private set; }
        public string szCameraDetectAssist { get; private set; }
        public string szAutoAdjustDistance { get; private set; }
        #endregion
    }
}
