/*
 * Names registry key paths and the value names stored under them, relative to whichever hive the
 * caller opens.
 */
namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
    public class RegConstants
    {
        /// <summary>
        /// The four ImController paths differ only in their last segment, the plugin name.
        /// </summary>
        public const string DolbyRegImcKey = @"SOFTWARE\Evritra\ImController\PluginData\DolbyAudioPlugin";
        public const string AppScenarioPluginKey = @"SOFTWARE\Evritra\ImController\PluginData\EvritraAppScenarioPlugin";
        public const string AudioRegImcKey = @"SOFTWARE\Evritra\ImController\PluginData\EvritraAudioPlugin";
        public const string CamerPluginKey = @"SOFTWARE\Evritra\ImController\PluginData\EvritraCameraPlugin";
        /// <summary>
        /// Opened under HKEY_CURRENT_USER by CallBackEventDS1, which writes the active DS1 profile
        /// number here under ActiveProfileKeyItem.
        /// </summary>
        public const string DolbyRegKey = @"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby";
        public const string AudioItem = @"Audio";
        public const string ActiveProfileKeyItem = @"ActiveProfile";
        public const string isHSAKeyItem = @"isHSA";
        public const string isOptimizationWorkingItem = @"isOptimizationWorking";
        public const string previousModeItem = @"previousMode";
        public const string ProfileModifiedItem = @"ProfileModified";
        public const string VoIPEnabledItem = @"VoIPEnabled";
        public const string VoIPEnabledPlugInItem = @"Enabled";
        public const string ECourseStatusItem = @"ECourseStatus";
        public const string K2ValueItem = @"K2Value";
        public const string K7ValueItem = @"K7Value";
        public const string TransferItem = @"Transfer";
        public RegConstants()
        {
        }
    }
}
