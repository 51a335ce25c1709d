/*
 * Provides one shared set of string constants: the names of plugin contracts, their versions,
 * command names and data type names for scenario, audio profile, touch screen and HPD settings
 * requests. Every value is read through the static Get property. The first read creates the
 * instance and fills all properties in one pass, and later reads return that same instance. The
 * setters are private, so only that pass assigns values, and the strings stay fixed for the life
 * of the process once built.
 */
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.AppScenario
{
    public class AppScenarioContractConstants
    {
        /// <summary>
        /// Stays null until Get is first read; the null check in Get uses this to decide whether to
        /// build the instance.
        /// </summary>
        private static AppScenarioContractConstants _contractConstants = null;
        /// <summary>
        /// The class declares no constructor, so C# supplies a public default one. An instance
        /// built directly with new would have every property null, so read values only through Get.
        /// </summary>
        public static AppScenarioContractConstants Get
        {
            get
            {
                // Only the first read takes this branch. The instance is stored in the field
                // before its properties are filled, so the field is non-null from then on.
                if (_contractConstants == null)
                {
                    _contractConstants = new AppScenarioContractConstants();
                    //Plugin contract names
                    _contractConstants.EvritraAppScenarioPluginContractName = "SystemManagement.AppScenario";
                    _contractConstants.EvritraAppScenarioPluginSystemContractName = "SystemManagement.AppScenario.System";
                    _contractConstants.WavesAudioPluginContractName = "SystemManagement.AudioProfile";

                    _contractConstants.ContractVersion = "2.0.0.0";

                    //Command names
                    _contractConstants.CommandNameGetCapability = "Get-Capability";
                    _contractConstants.CommandNameSmartSettingInitialize = "SmartSettingInitialize";
                    _contractConstants.CommandNameGetCurrentScenarioProfile = "Get-CurrentScenarioProfile";
                    _contractConstants.CommandNameSetCurrentScenarioProfile = "Set-CurrentScenarioProfile";

                    _contractConstants.CommandNameGetAllScenarioProfile = "Get-AllScenarioProfile";
                    _contractConstants.CommandNameSetAllScenarioProfile = "Set-AllScenarioProfile";
                    _contractConstants.CommandNameGetFeatureStatus = "Get-FeatureStatus";
                    _contractConstants.CommandNameSetFeatureStatus = "Set-FeatureStatus";

                    _contractConstants.CommandNameGetAppScenarioState = "Get-AppScenarioState";
                    _contractConstants.CommandNameSetAppScenarioState = "Set-AppScenarioState";
                    _contractConstants.CommandNameGetSmartSettingStatus = "Get-SmartSettingStatus";
                    _contractConstants.CommandNameSetSmartSettingStatus = "Set-SmartSettingStatus";

                    //Data types
                    _contractConstants.DataTypeCurrentScenarioProfile = "CurrentScenarioProfile";
                    _contractConstants.DataTypeAllScenarioProfile = "AllScenarioProfile";
                    _contractConstants.DataTypeScenario = "Scenario";
                    _contractConstants.DataTypeSmartSettingStatus = "SmartSettingStatus";
                    _contractConstants.DataTypeAppScenarioState = "AppScenarioState";
                    // The value SmartSettingCapability does not match this property's name; it
                    // matches the name of the SmartSettingCapability type in this namespace.
                    _contractConstants.DataTypeAppScenarioCapability = "SmartSettingCapability";

                    _contractConstants.CommandNameGetTouchScreenState = "Get-TouchScreenState";
                    _contractConstants.CommandNameSetTouchScreenState = "Set-TouchScreenState";
                    _contractConstants.DataTypeTouchScreenState = "TouchScreenState";

                    _contractConstants.CommandNameUpdateConfig = "Update-Config";
                    _contractConstants.CommandNameUpdateDolby = "Update-Dolby";

                    //Audio profile command names
                    _contractConstants.CommandNameWavesAudioGetCapability = "Get-Capability";
                    _contractConstants.CommandNameWavesAudioGetMode = "Get-AudioProfileState";
                    _contractConstants.CommandNameWavesAudioSetMode = "Set-AudioProfileState";
                    _contractConstants.DataTypeWavesAudioGetCapability = "WavesAudioGetCapability";
                    _contractConstants.DataTypeWavesAudioState = "WavesAudioState";

                    //ThinkSmartSense
                    _contractConstants.ThinkSmartSensePluginContractName = "SystemManagement.SmartSense";
                    // Separate version string for the SmartSense contract, distinct from
                    // ContractVersion.
                    _contractConstants.ThinkSmartSensePluginContractVersion = "1.0.0.0";
                    _contractConstants.CommandNameGetHPDAdvancedSettings = "Get-HPDAdvancedSettings";
                    _contractConstants.CommandNameSetHPDAdvancedSettings = "Set-HPDAdvancedSettings";
                    _contractConstants.DataTypeHPDVidoePauseStatus = "VideoPauseStatus";
                    _contractConstants.DataTypeHPDVidoePauseSupported = "VideoPauseSupported";
                    _contractConstants.DataTypeHPDSmartSenseVidoeStatus = "Video";
                }

                // Returns the cached instance on every read, including the first, so all callers
                // share one object.
                return _contractConstants;
            }
        }

        //Plugin contract names
        public string EvritraAppScenarioPluginContractName { get; private set; }
        /// <summary>
        /// Each property is filled only inside Get. A new constant needs both a property here and
        /// an assignment in Get, or it reads as null.
        /// </summary>
        public string EvritraAppScenarioPluginSystemContractName { get; private set; }
        public string WavesAudioPluginContractName { get; private set; }

        public string ContractVersion { get; private set; }

        //Command names
        public string CommandNameGetCapability { get; private set; }
        public string CommandNameSmartSettingInitialize { get; private set; }
        public string CommandNameGetCurrentScenarioProfile { get; private set; }
        public string CommandNameSetCurrentScenarioProfile { get; private set; }

        public string CommandNameGetAllScenarioProfile { get; private set; }
        public string CommandNameSetAllScenarioProfile { get; private set; }
        public string CommandNameGetFeatureStatus { get; private set; }
        public string CommandNameSetFeatureStatus { get; private set; }
        public string CommandNameGetSmartSettingStatus { get; private set; }
        public string CommandNameSetSmartSettingStatus { get; private set; }
        public string CommandNameGetAppScenarioState { get; private set; }
        public string CommandNameSetAppScenarioState { get; private set; }

        //Data types
        public string DataTypeCurrentScenarioProfile { get; private set; }
        public string DataTypeAllScenarioProfile { get; private set; }
        public string DataTypeScenario { get; private set; }
        public string DataTypeSmartSettingStatus { get; private set; }
        public string DataTypeAppScenarioState { get; private set; }
        public string DataTypeAppScenarioCapability { get; private set; }

        public string CommandNameGetTouchScreenState { get; private set; }
        public string CommandNameSetTouchScreenState { get; private set; }
        public string DataTypeTouchScreenState { get; private set; }

        public string CommandNameUpdateConfig { get; private set; }
        public string CommandNameUpdateDolby { get; private set; }

        //Audio profile
        public string CommandNameWavesAudioGetCapability { get; private set; }
        public string CommandNameWavesAudioGetMode { get; private set; }
        public string CommandNameWavesAudioSetMode { get; private set; }
        public string DataTypeWavesAudioGetCapability { get; private set; }
        public string DataTypeWavesAudioState { get; private set; }

        //ThinkSmartSense
        public string ThinkSmartSensePluginContractName { get; private set; }
        public string ThinkSmartSensePluginContractVersion { get; private set; }
        public string CommandNameGetHPDAdvancedSettings { get; private set; }
        public string CommandNameSetHPDAdvancedSettings { get; private set; }
        public string DataTypeHPDVidoePauseStatus { get; private set; }
        public string DataTypeHPDVidoePauseSupported { get; private set; }
        public string DataTypeHPDSmartSenseVidoeStatus { get; private set; }
    }
}
