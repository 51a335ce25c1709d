namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
  /// CallbackDelegateDeviceChange callback delegate
  public delegate void CallbackDelegateDeviceChange();

  /// CallbackDelegateOptimization callback delegate
  /// <param name="value">value</param>
  public delegate void CallbackDelegateOptimization(int value);

  /// CallbackHandler callback delegate
  /// <param name="type">type</param>
  /// <param name="value">value</param>
  public delegate void CallbackHandler(int type, int value);
}
