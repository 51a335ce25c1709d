namespace MultimediaAddin.ContractHandlers.Microphone
{
  /// <summary>
  ///   Indicates the mode update event delegate.
  /// </summary>
  public delegate void MicModeUpdateDelegate();
}
