/*
 * Command strings for the audio contract named by ContractName, covering microphone capability,
 * settings, mute capability, the settings panel and app promotion.
 */
using System.Xml.Serialization;

namespace Evritra.Multimedia.PayloadTypes.Microphone
{
    public static class MicrophoneCommand
    {
        public const string ContractName = "SystemManagement.Audio";
        public const string GetCapability = "Get-Capability";
        public const string GetMicrophoneSettings = "Get-MicrophoneSettings";
        /// <summary>
        /// The text ends in "Changed", not in "OnSystemChanged" like the member name.
        /// </summary>
        public const string GetMicrophoneSettingsOnSystemChanged = "Get-MicrophoneSettingsChanged";
        public const string SetMicrophoneSettings = "Set-MicrophoneSettings";
        public const string GetMicMuteCapability = "Get-MicMuteCapability";
        public const string LaunchSettingPanel = "LaunchSettingPanel";
        public const string AppPromotionSet = "AppPromotionSet";
    }
}
