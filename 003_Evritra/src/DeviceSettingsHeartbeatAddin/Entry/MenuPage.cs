/*
 * Names the eight settings menu pages, numbered 0 to 7 from Power to AdvancedSettings.
 */
namespace DeviceSettingsHeartbeatAddin.Entry
{
    public enum MenuPage
    {
        Power,
        Audio,
        Display,
        Input,
        Gesture,
        Widget,
        PrivacyProtection,
        AdvancedSettings,
    }
}
