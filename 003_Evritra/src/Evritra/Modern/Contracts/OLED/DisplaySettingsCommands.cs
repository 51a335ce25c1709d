/*
 * Key strings for OLED display settings. They cover dimmer switches and levels for the background,
 * the taskbar and the whole display, plus color-profile and mode selection and the fields of a
 * color mode. Most values equal their identifiers, and the exceptions are marked below. The string
 * value, not the identifier, is the text that has to match.
 */
namespace Evritra.Modern.Contracts.OLED
{
    /// <summary>
    /// This class defines the commands used by the OLED Monitor Package
    /// </summary>
    public static class DisplaySettingsCommands
    {
        public const string ApplicationBased = "ApplicationBased";
        public const string SelectedColorProfile = "SelectedColorProfile";
        public const string PowerControlEnabled = "PowerControlEnabled";
        public const string ColorControlEnabled = "ColorControlEnabled";
        public const string BackgroundDimmer = "BackgroundDimmer";
        public const string BackgroundDimLevel = "BackgroundDimLevel";
        public const string TaskbarDimmer = "TaskbarDimmer";
        public const string TaskbarDimLevel = "TaskbarDimLevel";
        public const string TaskbarHide = "TaskbarHide";
        public const string DisplayDimmer = "DisplayDimmer";
        public const string DisplayDimLevel = "DisplayDimLevel";
        public const string DisplayOff = "DisplayOff";
        public const string CurrentSelectedModeID = "CurrentSelectedModeID";
        public const string ApplicableColorSpaces = "ApplicableColorSpaces";
        public const string ApplicableGammas = "ApplicableGammas";
        public const string ApplicableWhitePoints = "ApplicableWhitePoints";
        /// <summary>
        /// The value "IntermediateResponseDuration" differs from this identifier's spelling.
        /// </summary>
        public const string IntermidiateDuration = "IntermediateResponseDuration";
        public const string ID = "ID";
        /// <summary>
        /// The identifier and the value differ here, so a search for "Gamut" finds this constant
        /// under another name.
        /// </summary>
        public const string ColoSpace = "Gamut";
        public const string Gamma = "Gamma";
        public const string WhitePoint = "WhitePoint";
        /// <summary>
        /// Another value that differs from its identifier.
        /// </summary>
        public const string BluelightCutDimLevel = "BlueLightCut";
        public const string CustomType = "CustomType";
        public const string CustomCreated = "CustomCreated";
    }
}
