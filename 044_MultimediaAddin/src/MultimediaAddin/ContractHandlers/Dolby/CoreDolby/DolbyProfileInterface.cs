namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
  /// <summary>
  ///   DolbyProfileInterface enumeration
  /// </summary>
  public enum DolbyProfileInterface
  {
    /// can be enabled or not?
    Intelligence,
    /// can be changed?
    SetAccess,
    /// is enabled?
    DolbyEnabled,
    /// is active?
    ActiveProfile
  }
}
