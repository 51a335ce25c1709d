namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
  /// <summary>
  ///   Driver version
  /// </summary>
  public enum DriverVersion
  {
    /// <summary>
    /// Unknown is 0, which makes it the value of an uninitialized field.
    /// </summary>
    Unknown,
    DS1,
    // ReSharper disable once IdentifierTypo
    DAX2,
    // ReSharper disable once IdentifierTypo
    DAX3
  }
}
