/*
 * Publishes the pico projector plugin's contract strings from one instance that Get builds on
 * first read and returns on every later read. The strings are the contract name and version, 25
 * command names, and a data type name with its matching XML file name. Each property has a private
 * setter, so the initializer in Get is the only place values are set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PicoProjectorPluginContracts
{
    /// <summary>
    /// ExcludeFromCodeCoverage keeps this class out of code coverage results, and sealed stops
    /// subclasses.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class ContractConstants
    {
        #region Public Properties
        /// <summary>
        /// Null until Get is first read; afterwards Get returns this object.
        /// </summary>
        private static ContractConstants _contractConstants;

        public static ContractConstants Get
        {
            get
            {
                if (_contractConstants == null)
                {
                    // Each command string is its property name without the CommandName prefix and
                    // with a hyphen after the verb, e.g. CommandNameSetPicoProjectorKeystone holds
                    // Set-PicoProjectorKeystone.
                    _contractConstants = new ContractConstants
                    {
                        // Constants common to all Contracts
                        ContractName = "PicoProjectorPlugin.ProjectorSettings",
                        ContractVersion = "1.0.0.0",

                        // Constants for PiCo Projector Addin
                        CommandNameGetPicoProjectorCapability = "Get-PicoProjectorCapability",
                        CommandNameGetSystemCapabilityForPicoPJ = "Get-SystemCapabilityForPicoPJ",
                        CommandNameGetPicoProjectorAllSettings = "Get-PicoProjectorAllSettings",                                             
                        CommandNameGetPicoProjectorBrightness = "Get-PicoProjectorBrightness",
                        CommandNameSetPicoProjectorBrightness = "Set-PicoProjectorBrightness",
                        CommandNameGetPicoProjectorKeystone = "Get-PicoProjectorKeystone",
                        CommandNameSetPicoProjectorKeystone = "Set-PicoProjectorKeystone",
                        CommandNameGetPicoProjectorDisplayDimMins = "Get-PicoProjectorDisplayDimMins",
                        CommandNameSetPicoProjectorDisplayDimMins = "Set-PicoProjectorDisplayDimMins",
                        CommandNameGetPicoPJPreventSleepWhenOn = "Get-PicoPJPreventSleepWhenOn",
                        CommandNameSetPicoPJPreventSleepWhenOn = "Set-PicoPJPreventSleepWhenOn",
                        CommandNameGetPicoProjectorColorMode = "Get-PicoProjectorColorMode",
                        CommandNameSetPicoProjectorColorMode = "Set-PicoProjectorColorMode",
                        CommandNameGetPicoProjectorBatteryStatus = "Get-PicoProjectorBatteryStatus",
                        CommandNameGetPicoProjectorBatteryLevel = "Get-PicoProjectorBatteryLevel",
                        CommandNameGetPicoProjectorBatteryLevelAndStatus = "Get-PicoProjectorBatteryLevelAndStatus",
                        CommandNameGetPicoProjectorFirwareVersion = "Get-PicoProjectorFirwareVersion",
                        CommandNameStartPicoProjectorFirwareUpdate = "Start-PicoProjectorFirwareUpdate",
                        CommandNameGetPicoPJPopupWndOpenOption = "Get-PicoPJPopupWndOpenOption",
                        CommandNameSetPicoPJPopupWndOpenOption = "Set-PicoPJPopupWndOpenOption",
                        CommandNameGetPicoPJPopupWndCloseOption = "Get-PicoPJPopupWndCloseOption",
                        CommandNameSetPicoPJPopupWndCloseOption = "Set-PicoPJPopupWndCloseOption",
                        CommandNameGetPicoPJHDMIOutOption = "Get-PicoPJHDMIOutOption",
                        CommandNameSetPicoPJHDMIOutOption = "Set-PicoPJHDMIOutOption",
                        CommandNameGetPicoProjectorBatteryLevelAndStatusAsync = "Get-PicoProjectorBatteryLevelAndStatusAsync",

                        DataTypeActivePenStatusDictionary = "PicoPJStatusDictionary",
                        FileNameActivePenStatusDictionary = "PicoPJStatusDictionary.xml",                       
                    };
                }

                return _contractConstants;
            }
        }

        public string ContractName { get; private set; }

        public string ContractVersion { get; private set; }

        /// <summary>
        /// Two capability queries, one named for the projector and one for the system; both are Get
        /// only.
        /// </summary>
        public string CommandNameGetPicoProjectorCapability { get; private set; }

        public string CommandNameGetSystemCapabilityForPicoPJ { get; private set; }

        public string CommandNameGetPicoProjectorAllSettings { get; private set; }

        /// <summary>
        /// Brightness, keystone, display dim minutes, prevent sleep and color mode each come as a
        /// Get and Set pair.
        /// </summary>
        public string CommandNameGetPicoProjectorBrightness { get; private set; }

        public string CommandNameSetPicoProjectorBrightness { get; private set; }

        public string CommandNameGetPicoProjectorKeystone { get; private set; }

        public string CommandNameSetPicoProjectorKeystone { get; private set; }

        public string CommandNameGetPicoProjectorDisplayDimMins { get; private set; }

        public string CommandNameSetPicoProjectorDisplayDimMins { get; private set; }

        public string CommandNameGetPicoPJPreventSleepWhenOn { get; private set; }

        public string CommandNameSetPicoPJPreventSleepWhenOn { get; private set; }

        public string CommandNameGetPicoProjectorColorMode { get; private set; }

        public string CommandNameSetPicoProjectorColorMode { get; private set; }

        /// <summary>
        /// Three battery reads: status, level, and both together in one command.
        /// </summary>
        public string CommandNameGetPicoProjectorBatteryStatus { get; private set; }

        public string CommandNameGetPicoProjectorBatteryLevel { get; private set; }

        public string CommandNameGetPicoProjectorBatteryLevelAndStatus { get; private set; }

        /// <summary>
        /// The firmware version read is Get only, while the update uses a Start verb rather than
        /// Set.
        /// </summary>
        public string CommandNameGetPicoProjectorFirwareVersion { get; private set; }

        public string CommandNameStartPicoProjectorFirwareUpdate { get; private set; }

        /// <summary>
        /// Popup window open and close options and the HDMI out option each have a Get and Set
        /// pair.
        /// </summary>
        public string CommandNameGetPicoPJPopupWndOpenOption { get; private set; }

        public string CommandNameSetPicoPJPopupWndOpenOption { get; private set; }

        public string CommandNameGetPicoPJPopupWndCloseOption { get; private set; }

        public string CommandNameSetPicoPJPopupWndCloseOption { get; private set; }

        public string CommandNameGetPicoPJHDMIOutOption { get; private set; }

        public string CommandNameSetPicoPJHDMIOutOption { get; private set; }

        /// <summary>
        /// This string is the LevelAndStatus command string with Async appended.
        /// </summary>
        public string CommandNameGetPicoProjectorBatteryLevelAndStatusAsync { get; private set; }

        /// <summary>
        /// Holds PicoPJStatusDictionary despite the ActivePen in its name.
        /// </summary>
        public string DataTypeActivePenStatusDictionary { get; private set; }

        /// <summary>
        /// Is the data type string plus .xml: PicoPJStatusDictionary becomes
        /// PicoPJStatusDictionary.xml, so changing one without the other breaks the pairing.
        /// </summary>
        public string FileNameActivePenStatusDictionary { get; private set; }
        #endregion
    }
}
