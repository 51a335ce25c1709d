using System;
using System.Collections.Generic;
using System.Linq;
using sc = Spectrum.Contract;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;




namespace Spectrum.Contract
{
    public class CapabilityList
    {
        #region Ctor
        public CapabilityList()
        {
            // Items starts as an empty list, so a new CapabilityList serializes with no Capability
            // entries and callers can add to it without a null check.
            Items = new List<Capability>();
        }
        #endregion
        public List<Capability> Items { get; set; }
    }
    /// <summary>
    /// Unlike Setting, key and value carry no XML attributes here, so XmlSerializer writes them as
    /// child elements named "key" and "value".
    /// </summary>
    public class Capability
    {
        public string key { get; set; }
        public string value { get; set; }
    }
    /// <summary>
    /// The root element name is fixed to "CommonResponse", matching DataTypeCommonResponse in
    /// OLEDContractConstants; renaming the class does not change the wire format.
    /// </summary>
    [XmlRoot(ElementName = "CommonResponse")]
    public sealed class CommonResponse
    {
        [XmlElement("ErrorCode")]
        public string ErrorCode { get; set; }
    }


    /// <summary>
    /// Display Settings Request describes serializable set command sent from UI to service
    /// </summary>
    public class DisplaySettingsRequest
    {
        public SettingList List { get; set; }

        // Please use xsi:type="DisplayModeList"
        public DisplayModeList ModeList { get; set; }
    }

    /// <summary>
    /// Display Settings Response describes serializable response command sent from service to UI
    /// </summary>
    public class DisplaySettingsResponse
    {
        public SettingList List { get; set; }
    }

    /// <summary>
    /// Settings List binds n number of settings. Its data type is dynamic irrespective of OLED capabilities.
    /// UI should only request for capabilities supported.
    /// </summary>
    public sealed class SettingList
    {
        #region Ctor
        /// <summary>
        /// Items is created here so an empty SettingList serializes as an empty element rather than
        /// being left out.
        /// </summary>
        public SettingList()
        {
            Items = new List<Setting>();
        }
        #endregion

        public List<Setting> Items { get; set; }
    }

    public sealed class DisplayModeList
    {
        #region Ctor
        public DisplayModeList()
        {
            Items = new List<Mode>();
        }
        #endregion

        public List<Mode> Items { get; set; }
    }



    /// <summary>
    /// A Mode is a group of settings, such as ID, Gamut, Gamma or WhitePoint, keyed with the
    /// DisplaySettingsCommands drill-down names.
    /// </summary>
    public sealed class Mode
    {
        #region Ctor
        public Mode()
        {
            Items = new List<Setting>();
        }
        #endregion

        public List<Setting> Items { get; set; }
    }

    /// <summary>
    /// Setting struct describes key and value and it is being inherited instead of using key value pair. To keep simplicity.
    /// </summary>
    public sealed class Setting
    {
        #region Ctor
        /// <summary>
        /// The string fields start as empty strings, so XmlSerializer writes them as attributes
        /// with empty values, for example errorCode="". enabled is not set here and stays null, so
        /// it is left out of the XML until it is assigned.
        /// </summary>
        public Setting()
        {
            key = string.Empty;
            value = string.Empty;
            errorCode = string.Empty;
            timer = string.Empty;
            trigger = string.Empty;
        }
        #endregion
        /// <summary>
        /// Key is an tag, but used as an attribute to avoid class-ing. Description of the attribute is being mentioned in Constant class.
        /// </summary>
        [XmlAttribute]
        public string key { get; set; }
        /// <summary>
        /// Value is an tag, but used as an attribute to avoid class-ing.
        /// </summary>
        [XmlText]
        public string value { get; set; }
        /// <summary>
        /// Value is an tag, but used as an attribute to avoid class-ing
        /// </summary>
        [XmlAttribute]
        public string enabled { get; set; }
        /// <summary>
        /// Value is an tag, but used as an attribute to avoid class-ing
        /// </summary>
        [XmlAttribute]
        public string timer { get; set; }

        [XmlAttribute] public string trigger { get; set; }

        [XmlAttribute] public string errorCode { get; set; }
    }
    public class OLEDContractConstants
    {
        private static OLEDContractConstants _contractConstants = null;

        /// <summary>
        /// The instance is built on first access and reused afterwards. Properties not named in the
        /// initializer stay null because their setters are private.
        /// </summary>
        public static OLEDContractConstants Get
        {
            get
            {
                if (_contractConstants == null)
                {
                    // These strings are part of the contract between UI and service, so both sides
                    // must be changed together.
                    _contractConstants = new OLEDContractConstants
                    {
                        ContractName = "SystemManagement.Spectrum",
                        ContractVersion = "1.0.0.0",
                        //Commands

                        CommandNameGetCapability = "Get-Capability",
                        CommandNameGetDisplaySettings = "Get-DisplaySettings",
                        CommandNameGetDisplaySettingsOnSystemChange = "Get-DisplaySettingsOnSystemChange",
                        CommandNameSetDisplaySettings = "Set-DisplaySettings",
                        CommandNameResetDisplaySettings = "Reset-DisplaySettings",

                        //Values
                        ValBrightness = "Brightness",
                        ValBackGroundOverlayWindow = "BackGroundOverlayWindow",
                        ValTaskbarOverlayWindow = "TaskbarOverlayWindow",
                        ValMoveTaskbar = "MoveTaskbar",

                        DataTypeCommonResponse = "CommonResponse",
                        DataTypeOLEDRequest = "OLEDSettingsRequest",
                        DataTypeOLEDResponse = "OLEDSettingsResponse",
                        // Capability requested at UI and will be sent to UI
                        DataTypeCapabilityResponse = "CapabilityResponse",
                    };
                }
                return _contractConstants;
            }
        }

        public string ContractName { get; private set; }
        public string ContractVersion { get; private set; }

        // Commands
        public string CommandNameGetBrightness { get; private set; }
        public string CommandNameSetBrightness { get; private set; }
        public string CommandNameGetBackGroundOverlayWindow { get; private set; }
        public string CommandNameSetBackGroundOverlayWindow { get; private set; }
        public string CommandNameGetTaskbarOverlayWindow { get; private set; }
        public string CommandNameSetTaskbarOverlayWindow { get; private set; }
        public string CommandNameGetMoveTaskbar { get; private set; }
        public string CommandNameSetMoveTaskbar { get; private set; }

        public string CommandNameGetCapability { get; private set; }
        public string CommandNameGetDisplaySettings { get; private set; }
        public string CommandNameGetDisplaySettingsOnSystemChange { get; private set; }
        public string CommandNameSetDisplaySettings { get; private set; }
        public string CommandNameResetDisplaySettings { get; private set; }
        public string CommandNameGetAll { get; private set; }
        public string CommandNameSetAll { get; private set; }



        //Data types

        /// <summary>
        /// Type name of the settings request sent from the UI.
        /// </summary>
        public string DataTypeOLEDRequest { get; private set; }
        /// <summary>
        /// As an response for getting requested value of OLED Contract DataTypeOLEDResponse needs to be return with 
        /// version of ContractVersion and Command.
        /// </summary>
        public string DataTypeOLEDResponse { get; private set; }
        public string DataTypeCapabilityResponse { get; private set; }
        public string DataTypeCommonResponse { get; private set; }

        //Values
        public string ValBrightness { get; private set; }
        public string ValBackGroundOverlayWindow { get; private set; }
        public string ValTaskbarOverlayWindow { get; private set; }
        public string ValMoveTaskbar { get; private set; }

    }


    /// <summary>
    /// Only place where name of all the Keys for capability are.
    /// </summary>
    public static class CapabilityConstant
    {
        /// <summary>
        /// These keys go on the wire as Capability key values, so changing a string changes the
        /// protocol.
        /// </summary>
        public const string ColorSpaceControl = "ColorSpaceControl";

        public const string BurningProtectionControl = "BurningProtectionControl";
        public const string ApplicationBasedControl = "ApplicationBasedControl";

        //XML Elements
        public const string tagCapabilityList = "CapabilityList";
        public const string tagCapability = "Capability";
    }
    /// <summary>
    /// Constants of Error code.
    /// </summary>
    public static class CommonErrorCode
    {
        /// <summary>
        /// These strings are the same as the XmlEnum names in XMLErrorCodeType, so a code written
        /// as text reads back as the matching enum member.
        /// </summary>
        public const string Success = "Success";
        public const string NoCapability = "NoCapability";
        public const string InvalidOption = "InvalidOption";
        public const string UnKnown = "UnKnown";
        public const string Error = "Error";
    }
    /// <summary>
    /// Description of different tags.
    /// </summary>
    public static class DisplaySettingConstant
    {
        //XML Elements
        public const string tagModeList = "ModeList";
        public const string tagMode = "Mode";
        public const string tagSettingList = "SettingList";
        public const string tagSetting = "Setting";

        //XLM:Attributes
        public const string tagKey = "key";
        public const string tagEnabled = "enabled";
        public const string tagTimer = "timer";
        public const string tagErrorCode = "errorCode";

        //XML : <values>
        //Values of each tag is defined in DisplaySettingsCommands.
    }
    /// <summary>
    /// Different modes which UI will Request.
    /// </summary>
    public static class DisplaySettingMode
    {
        /// <summary>
        /// Apart from NATIVE, these names are the same as the ModeID member names.
        /// </summary>
        public const string NATIVE = "NATIVE";
        public const string STANDARD = "STANDARD";
        public const string PHOTOPRO = "PHOTOPRO";
        public const string CINEMA = "CINEMA";
        public const string OFFICE = "OFFICE";
        public const string EREADER = "EREADER";
        public const string CUSTOM = "CUSTOM";
    }
    /// <summary>
    /// Which settings has to be configured is abstracted in this Display setting
    /// Some of the settings are bare and other are abstracted out.
    /// </summary>
    public static class DisplaySettingsCommands
    {
        #region Border Line (not able to find any text, above region
        #region BIND Settings
        /// <summary>
        /// Boolean send along with SelectedColorProfile SelectedColorProfile  = fixed. 
        /// </summary>
        public const string ApplicationBased = "ApplicationBased";
        public const string SelectedColorProfile = "SelectedColorProfile";

        /// <summary>
        /// Desktop Dimmer On/off
        /// </summary>
        public const string PowerControlEnabled = "PowerControlEnabled";//Varies between systems
        public const string ColorControlEnabled = "ColorControlEnabled";

        /// <summary>
        /// Mapped to Background dimmer
        /// </summary>
        public const string BackgroundDimmer = "BackgroundDimmer";//Varies between systems
        /// <summary>
        /// Mapped to Background dim level
        /// </summary>
        public const string BackgroundDimLevel = "BackgroundDimLevel";//Varies between systems

        /// <summary>
        /// Mapped to Taskbar dimmer
        /// </summary>
        public const string TaskbarDimmer = "TaskbarDimmer";//Varies between systems
        /// <summary>
        /// Mapped to Taskbar dim level
        /// </summary>
        public const string TaskbarDimLevel = "TaskbarDimLevel";//Varies between systems
        /// <summary>
        /// Mapped to Taskbar hide
        /// </summary>
        public const string TaskbarHide = "TaskbarHide";//Varies between systems

        public const string DisplayDimmer = "DisplayDimmer";//Varies between systems
        public const string DisplayDimLevel = "DisplayDimLevel";//Varies between systems
        public const string DisplayOff = "DisplayOff";//Varies between systems
        #endregion


        #region BIND Display Mode
        public const string CurrentSelectedModeID = "CurrentSelectedModeID";//Color Profile
        public const string ApplicableColorSpaces = "ApplicableColorSpaces"; // Color Space
        public const string ApplicableGammas = "ApplicableGammas";//Gamma
        public const string ApplicableWhitePoints = "ApplicableWhitePoints";//White Point
        #endregion

        #region Modes
        /// <summary>
        /// The name used on the wire is "IntermediateResponseDuration", not the constant's name.
        /// Compare against the string value.
        /// </summary>
        public const string IntermidiateDuration = "IntermediateResponseDuration";
        #endregion

        #region CurrentSelectedModeID Mode Drilldown Settings
        public const string ID = "ID";
        /// <summary>
        /// The wire key is "Gamut". The constant name does not appear in the XML.
        /// </summary>
        public const string ColoSpace = "Gamut";
        public const string Gamma = "Gamma";
        public const string WhitePoint = "WhitePoint";
        /// <summary>
        /// The wire key is "BlueLightCut".
        /// </summary>
        public const string BluelightCutDimLevel = "BlueLightCut"; //Mapped to bluelight 
        public const string CustomType = "CustomType";
        public const string CustomCreated = "CustomCreated";
        #endregion
        #endregion
    }
    /// <summary>
    /// Mode ID is a mandatory field for each display mode.
    /// </summary>
    public enum ModeID
    {
        /// <summary>
        /// NONE = 0 is the default of a ModeID that was never assigned. CUSTOM is 100, so values
        /// from 6 to 99 fit no member.
        /// </summary>
        NONE = 0,
        STANDARD = 1,
        PHOTOPRO = 2,
        CINEMA = 3,
        OFFICE = 4,
        EREADER = 5,
        CUSTOM = 100
    }
    /// <summary>
    /// Since error code is mandatory per setting tag Error code is defined.
    /// </summary>
    public enum OLEDErrorCode
    {
        /// <summary>
        /// This numeric code is separate from the string codes in CommonErrorCode and
        /// XMLErrorCodeType.
        /// </summary>
        Success = 0,
        Fail = 1,
        Unknown = 2
    }
    /// <summary>
    /// Trigger state can be a serialized ENUM.
    /// </summary>
    public static class TriggerStates
    {
        /// <summary>
        /// These strings go into the trigger attribute of Setting.
        /// </summary>
        public const string None = "None";
        public const string Running = "Running";
        public const string KeyMouseIdle = "KeyMouseIdle";
        public const string KeyMouseIdleHalf = "KeyMouseIdleHalf";
        public const string CPUIdle = "CPUIdle";

    }

    /// <summary>
    /// Pattern for getting and Setting Boolean.
    /// Maintained after XSD.
    /// </summary>
    public enum XMLBoolean
    {
        /// <summary>
        /// XmlEnum fixes the text to "True" or "False" with a capital letter. XML schema booleans
        /// ("true", "false", "1", "0") will not read into this enum.
        /// </summary>
        [XmlEnum(Name = "False")]
        False,
        [XmlEnum(Name = "True")]
        True,
    }

    /// <summary>
    /// Sample implementation of ErrorCode.
    /// </summary>
    public enum XMLErrorCodeType
    {
        /// <summary>
        /// With XmlEnum, the names are written as text rather than numbers. Success has the value 0
        /// and the members count up from there.
        /// </summary>
        [XmlEnum(Name = "Success")]
        Success,
        [XmlEnum(Name = "InvalidOption")]
        InvalidOption,
        [XmlEnum(Name = "NoCapability")]
        NoCapability,
        [XmlEnum(Name = "UnKnown")]
        UnKnown,
    }

    /// <summary>
    /// Maintained after XSD.
    /// </summary>
    public enum XMLOnOff
    {
        /// <summary>
        /// The text is "On" or "Off" exactly; other spellings fail to deserialize.
        /// </summary>
        [XmlEnum(Name = "On")]
        On,
        [XmlEnum(Name = "Off")]
        Off,
    }
}
