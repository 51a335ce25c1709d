namespace MultimediaAddin.ContractHandlers.AppScenario
{
  /// <summary>audio session notification callback delegate</summary>
  /// <param name="value">value</param>
  public delegate void AudioSessionCallbackDelegate(int value);
}
