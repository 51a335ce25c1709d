namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
  /// <summary>
  ///   Dolby Audio Processing Mode enumeration
  /// </summary>
  public enum DolbyProfile
  {
    /// <summary>
    /// These values may be stored or compared as integers, so their order and their starting value
    /// of 0 must stay the same.
    /// </summary>
    DolbyProfileModeOff = 0,
    DolbyProfileModeConexantNormal,
    DolbyProfileModeCinema,
    DolbyProfileModeMusic,
    DolbyProfileModeSurround,
    DolbyProfileModeUnknown
  }
}
