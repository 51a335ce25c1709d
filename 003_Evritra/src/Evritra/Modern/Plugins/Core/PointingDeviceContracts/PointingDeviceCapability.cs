using Evritra.Multimedia.PayloadTypes;
using Newtonsoft.Json;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    class CapabilityXMLConstant
    {
        public const string tagCapabilityList = "CapabilityList";
        public const string tagCapability = "Capability";
    }

    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    [GeneratedCode("xsd", "4.0.30319.18020")]
    [DebuggerStepThrough]
    public class CapabilityResponse
    {
        [XmlElement("CapabilityList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty("CapabilityList")]
        public CapabilityList List { get; set; }
    }

    [XmlType(AnonymousType = true)]
	[GeneratedCode("xsd", "4.0.30319.18020")]
    [DebuggerStepThrough]
    public class CapabilityList
    {
        public CapabilityList()
        {
            this.Items = new List<Capability>();
        }

        [XmlElement("Capability", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
		[JsonProperty("Capability")]
		public List<Capability> Items { get; set; }
    }

    [XmlType(AnonymousType = true)]
    [GeneratedCode("xsd", "4.0.30319.18020")]
    [DebuggerStepThrough]
    public class Capability
    {
        [XmlAttribute]
        public string key { get; set; }

        [XmlText]
        public string value { get; set; }
    }

    public class CapabiltiyConstants
    {
        public static readonly string TouchpadControl = "TouchPadControl";
        public static readonly string Is5BCPPresent = "5BCP-Present";
        public static readonly string Is3Plus2BCPPresent = "3Plus2BCP-Present";
        public static readonly string Is2BCPPresent = "2BCP-Present";
        public static readonly string Is3Plus3BCPPresent = "3Plus3BCP-Present";
        public static readonly string IsPrecisionTouchPadPresent = "PrecisionTouchPad-Present";
    }

    public class TouchpadConstants
    {
        public static readonly string IsTouchpadEnabledbyBIOS = "IsTouchPadEnabledbyBIOS";
        public static readonly string TouchpadEnabled = "TouchPadEnabled";
        public static readonly string SupportedTouchpadSpeed = "Supported-TouchPadSpeed";
        public static readonly string TouchpadSpeed = "TouchPadSpeed";
        public static readonly string TouchpadTopButtonOn = "TouchPadTopButtonOn";
        public static readonly string TouchPadBottomButtonOn = "TouchPadBottomButtonOn";
        public static readonly string TouchPadLargerZoneOn = "TouchPadLargerZoneOn";
        public static readonly string IntermediateResponseDuration = "IntermediateResponseDuration";
    }

    public class TrackPointConstants
    {
        public static readonly string IsTrackPointEnabledByBIOS = "IsTrackPointEnabledbyBIOS";
        public static readonly string TrackPointEnabled = "TrackPointEnabled";
        public static readonly string SupportedTrackPointMaxSpeed = "Supported-TrackPointMaxSpeed";
        public static readonly string TrackPointSpeed = "TrackPointSpeed";
        public static readonly string TrackPointMiddleButtonOn = "TrackPointMiddleButtonOn";
        public static readonly string TrackPointMiddleButtonAction = "TrackPointMiddleButtonAction";
        public static readonly string TrackPointLargerZoneOn = "TrackPointLargerZoneOn";
        public static readonly string FullModeOn = "FullModeOn";
        public static readonly string ClassicModeOn = "ClassicModeOn";
        public static readonly string ReverseClickZoneOn = "ReverseClickZoneOn";
        public static readonly string IntermediateResponseDuration = "IntermediateResponseDuration";
    }

    public sealed class ContractConstants
    {
        #region singleton construction
        private static ContractConstants _contractConstants;

        public static ContractConstants Get
        {
            get
            {
                if (_contractConstants == null)
                {
                    _contractConstants = new ContractConstants();
                    _contractConstants.CommandNameGetCapability = "Get-Capability";
                    _contractConstants.CommandNameGetTouchpadSettings = "Get-TouchPadSettings";
                    _contractConstants.CommandNameSetTouchpadSettings = "Set-TouchPadSettings";
                    _contractConstants.CommandNameGetTrackPointSettings = "Get-TrackpointSettings";
                    _contractConstants.CommandNameSetTrackPointSettings = "Set-TrackpointSettings";
                    _contractConstants.CommandNameGetAllPointingDeviceProperties = "Get-AllPointingDeviceProperties";
                    _contractConstants.ContractName = "SystemManagement.PointingDevice";
                    _contractConstants.ContractVersion = "1.0.0.0";
                    _contractConstants.CommandNameGetDriverVersion = "Get-DriverVersion";
                    _contractConstants.CommandNameCanUseTouchpad = "Can-UseTouchPad";
                    _contractConstants.CommandNameIsSystem5BCP = "Is-System5BCP";
                    _contractConstants.CommandNameIsSystem3Plus2BCP = "Is-System3Plus2BCP";
                    _contractConstants.CommandNameIs2BCP = "Is-Sysem2BCP";
                    _contractConstants.CommandNameGetTouchpad = "Get-TouchPad";
                    _contractConstants.CommandNameSetTouchpad = "Set-TouchPad";
                    _contractConstants.CommandNameGetTouchpadSpeed = "Get-TouchPad-Speed";
                    _contractConstants.CommandNameSetTouchpadSpeed = "Set-TouchPad-Speed";
                    _contractConstants.CommandNameGetTouchpadMaxSpeed = "Get-TouchPad-MaxSpeed";
                    _contractConstants.CommandNameGetTouchpadMinSpeed = "Get-TouchPad-MinSpeed";
                    _contractConstants.CommandNameGetTouchpadBIOSStatus = "Get-TouchPad-BIOSStatus";
                    _contractConstants.CommandNameGetTopButton = "Get-TopButton";
                    _contractConstants.CommandNameSetTopButton = "Set-TopButton";
                    _contractConstants.CommandNameGetBottomButton = "Get-BottomButton";
                    _contractConstants.CommandNameSetBottomButton = "Set-BottomButton";
                    _contractConstants.CommandNameGetTouchpadLargeZone = "Get-TouchPadLargeZone";
                    _contractConstants.CommandNameSetTouchpadLargeZone = "Set-TouchPadLargeZone";
                    _contractConstants.CommandNameGetTrackPoint = "Get-Trackpoint";
                    _contractConstants.CommandNameSetTrackPoint = "Set-Trackpoint";
                    _contractConstants.CommandNameGetTrackPointSpeed = "Get-TrackpointSpeed";
                    _contractConstants.CommandNameSetTrackPointSpeed = "Set-TrackpointSpeed";
                    _contractConstants.CommandNameGetTrackPointMaxSpeed = "Get-TrackpointMaxSpeed";
                    _contractConstants.CommandNameGetTrackPointMinSpeed = "Get-TrackpointMinSpeed";
                    _contractConstants.CommandNameGetTrackPointBIOSStatus = "Get-TrackpointBIOSStatus";
                    _contractConstants.CommandNameGetMiddleButton = "Get-MiddleButton";
                    _contractConstants.CommandNameSetMiddleButton = "Set-MiddleButton";
                    _contractConstants.CommandNameGetMiddleButtonAction = "Get-MiddleButton-Action";
                    _contractConstants.CommandNameSetMiddleButtonAction = "Set-MiddleButton-Action";
                    _contractConstants.CommandNameGetTrackPointLargeZone = "Get-Trackpoint-LargeZone";
                    _contractConstants.CommandNameSetTrackPointLargeZone = "Set-TrackpointLargeZone";
                    _contractConstants.CommandNameGetFullMode = "Get-FullMode";
                    _contractConstants.CommandNameSetFullMode = "Set-FullMode";
                    _contractConstants.CommandNameGetClassicMode = "Get-ClassicMode";
                    _contractConstants.CommandNameSetClassicMode = "Set-ClassicMode";
                    _contractConstants.CommandNameGetReverseClickZone = "Get-ReverseClickZone";
                    _contractConstants.CommandNameSetReverseClickZone = "Set-ReverseClickZone";
                    _contractConstants.CommandNameResetToDefault = "Reset-To-Default";
                    _contractConstants.CommandNameLaunchAdvancedSettings = "Launch-Advanced-Settings";
                    _contractConstants.CommandNameLaunchMouseProperties = "Launch-Mouse-Properties";
                    _contractConstants.CommandNameLaunchPenAndTouchProperties = "Launch-PenAndTouch-Properties";
					_contractConstants.CommandNameGetTouchPadOnSystemChange = "Get-TouchPadOnSystemChange";
					_contractConstants.CommandNameGetTouchPadSettingsOnSystemChange = "Get-TouchPadSettingsOnSystemChange";
					_contractConstants.DataTypePointingDevice = "PointingDevice";
                    _contractConstants.DataTypePointingDeviceRequest = "PointingDeviceRequest";
                    _contractConstants.DataTypePointingDeviceResponse = "PointingDeviceResponse";
                    _contractConstants.FileNameMachineInformation = "PointingDevice.xml";
                }
                return _contractConstants;
            }
        }
        #endregion

        #region Contract Information
		public string ContractName { get; private set; }
		public string ContractVersion { get; private set; }
		#endregion

		#region Contract Commands		
		public string CommandNameGetCapability { get; private set; }
		public string CommandNameGetAllPointingDeviceProperties { get; private set; }
		public string CommandNameGetTouchPadOnSystemChange { get; private set; }
		public string CommandNameGetTouchPadSettingsOnSystemChange { get; private set; }
		public string CommandNameGetTouchpadSettings { get; private set; }
        public string CommandNameSetTouchpadSettings { get; private set; }
        public string CommandNameGetTrackPointSettings { get; private set; }
        public string CommandNameSetTrackPointSettings { get; private set; }
        public string CommandNameGetDriverVersion { get; private set; }
        public string CommandNameCanUseTouchpad { get; private set; }
        public string CommandNameIsSystem5BCP { get; private set; }
        public string CommandNameIsSystem3Plus2BCP { get; private set; }
        public string CommandNameIs2BCP { get; private set; }
        public string CommandNameGetTouchpad { get; private set; }
        public string CommandNameSetTouchpad { get; private set; }
        public string CommandNameGetTouchpadSpeed { get; private set; }
        public string CommandNameSetTouchpadSpeed { get; private set; }
        public string CommandNameGetTouchpadMaxSpeed { get; private set; }
        public string CommandNameGetTouchpadMinSpeed { get; private set; }
        public string CommandNameGetTouchpadBIOSStatus { get; private set; }
        public string CommandNameGetTopButton { get; private set; }
        public string CommandNameSetTopButton { get; private set; }
        public string CommandNameGetBottomButton { get; private set; }
        public string CommandNameSetBottomButton { get; private set; }
        public string CommandNameGetTouchpadLargeZone { get; private set; }
        public string CommandNameSetTouchpadLargeZone { get; private set; }
        public string CommandNameGetTrackPoint { get; private set; }
        public string CommandNameSetTrackPoint { get; private set; }
        public string CommandNameGetTrackPointSpeed { get; private set; }
        public string CommandNameSetTrackPointSpeed { get; private set; }
        public string CommandNameGetTrackPointMaxSpeed { get; private set; }
        public string CommandNameGetTrackPointMinSpeed { get; private set; }
        public string CommandNameGetTrackPointBIOSStatus { get; private set; }
        public string CommandNameGetMiddleButton { get; private set; }
        public string CommandNameSetMiddleButton { get; private set; }
        public string CommandNameGetMiddleButtonAction { get; private set; }
        public string CommandNameSetMiddleButtonAction { get; private set; }
        public string CommandNameGetTrackPointLargeZone { get; private set; }
        public string CommandNameSetTrackPointLargeZone { get; private set; }
        public string CommandNameGetFullMode { get; private set; }
        public string CommandNameSetFullMode { get; private set; }
        public string CommandNameGetClassicMode { get; private set; }
        public string CommandNameSetClassicMode { get; private set; }
        public string CommandNameGetReverseClickZone { get; private set; }
        public string CommandNameSetReverseClickZone { get; private set; }
        public string CommandNameResetToDefault { get; private set; }
        public string CommandNameLaunchAdvancedSettings { get; private set; }
        public string CommandNameLaunchMouseProperties { get; private set; }
        public string CommandNameLaunchPenAndTouchProperties { get; private set; }
        #endregion

        #region Contract Data Types
        public string DataTypePointingDevice { get; private set; }
        public string DataTypePointingDeviceRequest { get; private set; }
        public string DataTypePointingDeviceResponse { get; private set; }
        #endregion

        #region Contract Strings
        public string FileNameMachineInformation { get; private set; }
        #endregion

    }
}
