/*
 * Command names and value keys for the audio profile contract, plus the name of another contract
 * and a command sent to it.
 */
namespace Evritra.Multimedia.PayloadTypes.Dolby
{
    public static class AudioProfileCommands
    {
        public const string GetCapability = "Get-Capability";
        public const string GetAudioProfileState = "Get-AudioProfileState";
        /// <summary>
        /// Has the same text as GetAudioProfileStateChange below, so the two constants can be used
        /// in place of each other.
        /// </summary>
        public const string GetAudioProfileStateOnSystemChange = "Get-AudioProfileStateChange";
        public const string SetAudioProfileState = "Set-AudioProfileState";
        /// <summary>
        /// These four are value or key names carried with commands, not commands.
        /// </summary>
        public const string ValueIntermediateDuration = "Duration";
        public const string APIFirst = "APIFirst";
        public const string Refresh = "Refresh";
        public const string Source = "Source";
        public const string GetAudioProfileStateChange = "Get-AudioProfileStateChange";
        public const string EvritraAppScenarioPluginSystemContractName = "SystemManagement.AppScenario.System";
        public const string CommandNameUpdateDolby = "Update-Dolby";
    }
}
