/*
 * A client implements this callback interface and hands it to IDolbyDAXAdvanced.RegisterCallback.
 * Each method reports one setting's new value, with enable states as int except for the bool in
 * OnDolbyEnableChanged.
 */
using System.Runtime.InteropServices;

namespace DolbyDAX
{
  [Guid("A2408C8E-3EF2-4D51-B09B-4E8FAD3CC6BA")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDolbyDAXEvent
  {
    // dolby AE events
    void OnDolbyEnableChanged(bool newValue);
    void OnActiveProfileChanged(int newValue);
    void OnSurroundVirtualizerEnableChanged(int newValue);
    void OnDialogEnhancerEnableChanged(int newValue);
    void OnVolumeLevelerEnableChanged(int newValue);
    void OnBassEnhancerEnableChanged(int newValue);
    /// <summary>
    /// The whole graphic-EQ level array arrives in one call.
    /// </summary>
    void OnGEQLevelsChanged(int[] newValue);
    void OnActiveEndpointChanged(int endpointIndex, bool @add);
    void OnDefaultEndpointChanged(int endpointIndex);
    void OnDeviceModeChanged(int newValue);
  }
}
