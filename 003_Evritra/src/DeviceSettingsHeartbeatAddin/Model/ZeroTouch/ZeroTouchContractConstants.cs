/*
 * Names for the zero-touch system-management contract, its two settings-changed events and its
 * commands. Each event name begins with ContractName and a dot, so a change to ContractName must
 * be repeated in both events.
 */
namespace DeviceSettingsHeartbeatAddin.Model.ZeroTouch
{
    public static class ZeroTouchContractConstants
    {
        public const string ContractName = "SystemManagement.ZeroTouch";
        public const string ZeroTouchSettingsChangedEvent = "SystemManagement.ZeroTouch.SettingsChangedEvent";
        public const string ZeroTouchHPDSettingsChangedEvent = "SystemManagement.ZeroTouch.HPDSettingsChangedEvent";

        /// <summary>
        /// Command names are hyphenated verb-noun strings, separate from the dotted contract and
        /// event names.
        /// </summary>
        public const string CommandGetSettings = "Get-Settings";
        public const string CommandSetSettings = "Set-Settings";
        public const string CommandGet_ExtendCapabilities = "Get-ExtendCapabilities";
        public const string CommandSet_HPDStatus = "Set-HPDStatus";
        public const string CommandGet_HPDStatus = "Get-HPDStatus";
        public const string CommandGet_HPDDistanceDefinition = "Get-HPDDistanceDefinition";
    }
}
