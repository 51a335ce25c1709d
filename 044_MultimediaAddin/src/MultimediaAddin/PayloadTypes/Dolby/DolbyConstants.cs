namespace MultimediaAddin.PayloadTypes.Dolby
{
  /// <summary>
  ///   Commonly used constants/keys.
  /// </summary>
  // ReSharper disable once IdentifierTypo
  public static class DolbyConstants
  {
    /// <summary>
    /// Vantage familyName.
    /// </summary>
    public const string VantageFamilyName = "E046963F.EvritraCompanion_k1h2ywk1493x8";
    /// <summary>
    /// SettingsEnterprise familyName.
    /// </summary>
    public const string SettingsEnterprise = "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";
    /// <summary>
    ///   Error code.
    /// </summary>
    public const int GenericError = -1;

    /// <summary>
    ///   True string.
    /// </summary>
    public const string TrueStr = "True";

    /// <summary>
    ///   False string.
    /// </summary>
    public const string FalseStr = "False";

    /// <summary>
    ///   NotSupport string.
    /// </summary>
    public const string NotSupportStr = "NotSupport";

    /// <summary>
    ///   UWP string.
    /// </summary>
    public const string UWPStr = "UWP";

    /// <summary>
    ///   VOICE string.
    /// </summary>
    public const string VOICEStr = "VOICE";

    /// <summary>
    ///   nocapability string.
    /// </summary>
    public const string nocapabilityStr = "nocapability";

    /// <summary>
    ///   Error string.
    /// </summary>
    public const string ErrorStr = "Error";

    /// <summary>
    ///   Key name for UWP API-First
    /// </summary>
    public const string APIFirstKey = "APIFirst";

    /// <summary>
    ///   Key name for refresh dolby audio.
    /// </summary>
    public const string RefreshKey = "Refresh";

    /// <summary>
    ///   Key name for duration.
    /// </summary>
    public const string DurationKey = "Duration";

    /// <summary>
    ///   Command name for updating Dolby.
    /// </summary>
    public const string CommandNameUpdateDolby = "Update-Dolby";

    /// <summary>IsDolbyDAX</summary>
    public const string IsDolbyDAXKey = "IsDolbyDAX";

    /// <summary>IsDolbyPower</summary>
    public const string IsDolbyPowerKey = "IsDolbyPower";

    /// <summary>IsDolbyRealtek</summary>
    public const string IsDolbyRealtekKey = "IsDolbyRealtek";

    /// <summary>IsDolbyConexant</summary>
    public const string IsDolbyConexantKey = "IsDolbyConexant";

    /// <summary>Key name for if device support new audio profile.</summary>
    public const string AudioProfileFeatureSupportedKey = "AudioProfileFeatureSupported";

    /// <summary>Key name for audio profile is dolby.</summary>
    public const string IsDolbyAudioProfileKey = "IsDolbyAudioProfile";

    /// <summary>Key name for maxwave is present.</summary>
    public const string IsMaxwaveAudioProfileKey = "IsMaxwaveAudioProfile";

    /// <summary>Key name for audio profiles supported list.</summary>
    public const string AudioProfilesSupportedKey = "AudioProfilesSupported";

    /// <summary>Key name for if audio profile is eanbled.</summary>
    public const string IsAudioProfileEnabledKey = "IsAudioProfileEnabled";

    /// <summary>Key name for current audio profile.</summary>
    public const string CurrentAudioProfileKey = "CurrentAudioProfile";

    /// <summary>Key name for current ecourse profile.</summary>
    public const string ECourseStatusKey = "ECourseStatus";

    /// <summary>Key name for current voip profile.</summary>
    public const string VoIPStatusKey = "VoIPStatus";

    /// <summary>Key name for current entertainment eq profile.</summary>
    public const string EntertainmentStatusKey = "EntertainmentStatus";

    /// <summary>Key name for parameter source.</summary>
    public const string SourceKey = "Source";

    /// <summary>Key name for parameter LaunchUWP.</summary>
    public const string LaunchUWPKey = "LaunchUWP";

    /// <summary>Key name for parameter driver availability.</summary>
    public const string DriverAvailabilityKey = "DriverAvailability";

    /// <summary>
    /// Error Code.
    /// </summary>
    public const string ErrorCodeKey = "ErrorCode";
  }
}
