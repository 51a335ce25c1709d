/*
 * Names the display-setting XML elements and attributes by nesting level. The SettingList and
 * ModeList names also serve as JSON property names in the display-settings request and response
 * classes.
 */
namespace Evritra.Modern.Contracts.OLED
{
    internal class DisplaySettingXMLConstant
    {
        // ROOT
        public const string tagModeList = "ModeList";

        // LEVEL 1
        public const string tagMode = "Mode";
        public const string tagSettingList = "SettingList";

        // LEVEL 2
        public const string tagSetting = "Setting";

        // LEVEL 3 - Attribute
        public const string tagKey = "key";
        /// <summary>
        /// Attribute names read from each Setting element.
        /// </summary>
        public const string tagEnabled = "enabled";
        public const string tagTimer = "timer";
        public const string tagErrorCode = "errorCode";
    }
}
