namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby.DolbyDAX3
{
  /// <summary>
  ///   Dolby change callback delegate.
  /// </summary>
  /// <param name="triggerName">Trigger name.</param>
  /// <param name="triggerValue">Trigger value.</param>
  /// <remarks>
  ///   triggerName="THEMING", triggerValue="0|1"<br />
  ///   triggerName="ProfileChange", triggerValue="profile index"<br />
  ///   triggerName="VolumeLeveler", triggerValue="0|1"<br />
  ///   triggerName="SurroundVirtualizer", triggerValue="0|1"<br />
  ///   triggerName="DialogEnhancer", triggerValue="0|1"<br />
  ///   triggerName="DolbyEnable", triggerValue="0|1"<br />
  ///   triggerName="ActiveEndpointChange", triggerValue="0|1"<br />
  ///   triggerName="FirstLaunch", triggerValue="0|1"<br />
  ///   triggerName="BassEnhancer", triggerValue="0|1"<br />
  ///   triggerName="ResetGEQLevels", triggerValue="0|1"<br />
  ///   triggerName="GEQLevels", triggerValue="0|1"<br />
  ///   triggerName="RemoteChange", triggerValue="RemoteChange"<br />
  ///   triggerName="Loopback", triggerValue="loopback for global operation"<br />
  ///   triggerName="DolbyDiagnostic", triggerValue="log"<br />
  ///   triggerName="HeadphoneVirtualizer", triggerValue="HeadphoneVirtualizer for global operation"<br />
  /// </remarks>
  public delegate void DolbyChangeEvent(string triggerName, int triggerValue);
}
