namespace MultimediaAddin.PayloadTypes.Microphone
{
  /// <summary>
  ///   Commands supported by the microphone contract.
  /// </summary>
  public static class MicrophoneCommand
  {
    /// <summary>
    ///   Identifies the Microphone contract.
    /// </summary>
    public const string ContractName = "SystemManagement.Audio";


    /// <summary>
    ///   Command to request microphone capability.
    /// </summary>
    public const string GetCapability = "Get-Capability";

    /// <summary>
    ///   Indicates the command to get microphone settings.
    /// </summary>
    public const string GetMicrophoneSettings = "Get-MicrophoneSettings";

    /// <summary>
    ///   Indicates the command to get microphone settings when settings has changed.
    /// </summary>
    public const string GetMicrophoneSettingsOnSystemChanged = "Get-MicrophoneSettingsChanged";

    /// <summary>
    ///   Indicates the command to set microphone settings.
    /// </summary>
    public const string SetMicrophoneSettings = "Set-MicrophoneSettings";

    /// <summary>
    ///   Indicates the command to get microphone mute capability.
    /// </summary>
    public const string GetMicMuteCapability = "Get-MicMuteCapability";

    /// <summary>
    ///   Indicates the command to launch MMC control panel.
    /// </summary>
    public const string LaunchSettingPanel = "LaunchSettingPanel";

    /// <summary>
    ///   Indicates the command to publish app promotion of MMC control panel from Settings Interface.
    /// </summary>
    public const string AppPromotionSet = "AppPromotionSet";
  }
}
