namespace MultimediaAddin.PayloadTypes.Dolby
{
  /// <summary>
  ///   Commands supported by the Audio Profile contract.
  /// </summary>
  public static class DolbyCommands
  {
    /// <summary>Identifies the Audio Profile contract</summary>
    public const string ContractName = "SystemManagement.AudioProfile";

    /// <summary>
    ///   Command to request capability.
    /// </summary>
    public const string GetCapability = "Get-Capability";

    /// <summary>
    ///   Command to request dolby profiles.
    /// </summary>
    public const string GetAudioProfileState = "Get-AudioProfileState";

    /// <summary>
    ///   Indicates the command to check if audio profiles has changed.
    /// </summary>
    public const string GetAudioProfileStateChange = "Get-AudioProfileStateChange";

    /// <summary>
    ///   Indicates the command to get capability metrics.
    /// </summary>
    public const string GetCapabilityMetrics = "Get-CapabilityMetrics";

    /// <summary>
    ///   Indicates the command to select a dpbs profile;
    /// </summary>
    public const string SetAudioProfileState = "Set-AudioProfileState";

    /// <summary>
    ///   Command to handle app uninstall
    /// </summary>
    public const string HandleAppUninstall = "Handle-AppUninstall";

    /// <summary>
    ///   Command to get dolby connection
    /// </summary>
    public const string GetDolbyConnection = "Get-DolbyConnection";

    /// <summary>
    ///   Identifies the System Management contract
    /// </summary>
    public const string ContractNameWMI = "SystemManagement.WMI";

    /// <summary>
    ///   Command to get dolby three mode support
    /// </summary>
    public const string GetThreeModeSupport = "Get-DolbyThreeMode";

    /// <summary>
    ///   Identifies the system management contract
    /// </summary>
    public const string ContractNameReg = "SystemManagement.Regedit";

    /// <summary>
    ///   Indicates the command to get/set forte mic state.
    /// </summary>
    public const string SetForteMic = "Set-ForteMic";

    /// <summary>
    ///   Contract name to get app scenario info.
    /// </summary>
    public const string ContractAppScenario = "SystemManagement.AppScenario";

    /// <summary>
    ///   Command used to changed Positioned SPAFeature Status for a specific Application.
    /// </summary>
    public const string SetFeatureStatus = "Set-FeatureStatus";
  }
}
