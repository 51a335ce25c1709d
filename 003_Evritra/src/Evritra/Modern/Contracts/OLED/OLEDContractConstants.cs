/*
 * Publishes the OLED contract's identifying strings from one instance that Get builds on first
 * read and returns afterwards. Get fills the contract name SystemManagement.Spectrum, the version,
 * five command names, four value keys and four data type names; private setters leave that
 * initializer as the only writer.
 */
namespace Evritra.Modern.Contracts.OLED
{
    /// <summary>
    /// OLEDContractConstants holds constant values for consumption by clients of OLED Addin
    /// </summary>
    public class OLEDContractConstants
    {            
        /// <summary>
        /// Null until Get is first read, then the shared instance.
        /// </summary>
        private static OLEDContractConstants _contractConstants;            
         public static OLEDContractConstants Get
         {
            get
            {                
                if (_contractConstants==null)
                {
                    // Display settings have Get, GetOnSystemChange and Set commands plus Reset;
                    // four of these strings are identical to the display constants' command
                    // strings, so a command string alone does not identify the contract.
                    _contractConstants = new OLEDContractConstants
                    {
                        ContractName = "SystemManagement.Spectrum",
                        ContractVersion = "1.0.0.0",                      
                        CommandNameGetCapability = "Get-Capability",                       
                        CommandNameGetDisplaySettings = "Get-DisplaySettings",
                        CommandNameGetDisplaySettingsOnSystemChange = "Get-DisplaySettingsOnSystemChange",
                        CommandNameSetDisplaySettings = "Set-DisplaySettings",
                        CommandNameResetDisplaySettings = "Reset-DisplaySettings",
                        ValBrightness = "Brightness",
                        ValBackGroundOverlayWindow = "BackGroundOverlayWindow",
                        ValTaskbarOverlayWindow = "TaskbarOverlayWindow",
                        ValMoveTaskbar = "MoveTaskbar",

                        DataTypeCommonResponse = "CommonResponse",
                        DataTypeOLEDRequest = "OLEDSettingsRequest",
                        DataTypeOLEDResponse = "OLEDSettingsResponse",
                        DataTypeCapabilityResponse = "CapabilityResponse",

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

        public string CommandNameGetBrightness
        {
            get; private set;
        }

        public string CommandNameSetBrightness
        {
            get; private set;
        }

        public string CommandNameGetBackGroundOverlayWindow
        {
            get;private set;
        }

        public string CommandNameSetBackGroundOverlayWindow
        {
            get; private set;
        }

        public string CommandNameGetTaskbarOverlayWindow
        {
            get; private set;
        }

        public string CommandNameSetTaskbarOverlayWindow
        {
            get; private set;
        }

        public string CommandNameGetMoveTaskbar
        {
            get; private set;
        }

        public string CommandNameSetMoveTaskbar
        {
            get; private set;
        }

        /// <summary>
        /// Holds Get-Capability, the same string used by the display and keyboard contracts.
        /// </summary>
        public string CommandNameGetCapability
        {
            get; private set;
        }

        public string CommandNameGetDisplaySettings
        {
            get; private set;
        }

        public string CommandNameGetDisplaySettingsOnSystemChange
        {
            get; private set;
        }

        public string CommandNameSetDisplaySettings
        {
            get; private set;
        }

        public string CommandNameResetDisplaySettings
        {
            get; private set;
        }

        public string CommandNameGetAll
        {
            get; private set;
        }

        public string CommandNameSetAll
        {
            get; private set;
        }

        /// <summary>
        /// DataTypeOLEDRequest and DataTypeOLEDResponse hold OLEDSettingsRequest and
        /// OLEDSettingsResponse; CommonResponse and CapabilityResponse are the same strings as in
        /// the display and keyboard constants.
        /// </summary>
        public string DataTypeOLEDRequest
        {
            get; private set;
        }

        public string DataTypeOLEDResponse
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
        /// Value keys equal their property names without the Val prefix, e.g. ValMoveTaskbar holds
        /// MoveTaskbar; ValBrightness holds Brightness, the same string as the display contract's
        /// ValBrightness.
        /// </summary>
        public string ValBrightness
        {
            get; private set;
        }

        public string ValBackGroundOverlayWindow
        {
            get; private set;
        }

        public string ValTaskbarOverlayWindow
        {
            get; private set;
        }

        public string ValMoveTaskbar
        {
            get; private set;
        }
    }
}
