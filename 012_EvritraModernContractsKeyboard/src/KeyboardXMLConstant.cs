/*
 * Holds the XML element names for a setting list and each setting in it.
 */
namespace Evritra.Modern.Contracts.Keyboard
{
    internal class KeyboardXMLConstant
    {
        public const string tagSettingList  = "SettingList";
        public const string tagSetting      = "Setting";
    }
}
