using System.Runtime.InteropServices;

namespace DolbyDAX
{
  /// <summary>
  /// Methods here use no MarshalAs hints, so the default COM interop marshalling applies. The order
  /// of methods is part of the contract.
  /// </summary>
  [Guid("F8087644-3078-4BD0-877A-FBDAF19F6560")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDolbyDAXAdvanced
  {
    //
    // Register to receive callback events.
    //
    void RegisterCallback(IDolbyDAXEvent callback);

    //
    // Unregister to stop receiving callback events.
    //
    void UnregisterCallback();

    //
    // Receive visualization data.
    //
    void GetVisualizationData(out float[] gain, out float[] excitation);

    // Dolby Audio Advanced Visualization API Extension
    // Register to receive advanced visualization callback events.
    //
    void RegisterVisualizationCallback(IDolbyDAXVisualizationEvent callback);

    //
    // Unregister to stop receiving advanced visualization callback events.
    //
    void UnregisterVisualizationCallback();

    //
    // Functions for handling DolbyDAXAPI singleton behaviors in a multi laptop environment.
    // Should be used for OS session switching support
    // GetAPIProcessID: get the PID of DDAPIServer process where DolbyDAXAPI singleton lives in, or 
    // return 0 if this process is the owner of the interface and the Dolby Access Extention is not running.in which case
    // SetClientActive does nothing;
    //
    int GetAPIProcessID();
    /// <summary>
    /// When GetAPIProcessID returns 0, calling this method has no effect.
    /// </summary>
    void SetClientActive(int clientProcessID);
  }
}
