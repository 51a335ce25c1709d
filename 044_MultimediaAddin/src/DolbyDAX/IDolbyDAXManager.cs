/*
 * A dual COM interface, with both vtable and IDispatch access, for the DAX audio manager. A client
 * calls Initialize with a user name, then reads or writes Dolby enable, the active profile,
 * per-feature enables and graphic-EQ levels as properties. Version, device modes and operator info
 * are read-only queries.
 */
using System.Runtime.InteropServices;

namespace DolbyDAX
{
  [Guid("07A0A475-115A-46F7-A018-C7FFBBC87E7F")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IDolbyDAXManager
  {
    bool Initialize(string userName);
    bool DolbyEnable { get; set; }
    int ActiveProfile { get; set; }
    int SurroundVirtualizerEnable { get; set; }
    int DialogEnhancerEnable { get; set; }
    int VolumeLevelerEnable { get; set; }
    int BassEnhancerEnable { get; set; }
    int[] GEQLevels { get; set; }
    void ResetGEQ();
    string DAPVersion { get; }
    int DeviceMode { get; }
    int DeviceModeCount { get; }
    string GetDeviceModeName(int index);
    string GetDeviceModeIcon(int index);
    string OperatorInfo { get; }

    /// <summary>
    /// Reports thirteen feature flags as out shorts in one call, one flag per processing feature
    /// named in the parameter list.
    /// </summary>
    void GetSystemCapabilities(out short MediaIntelligenceEnabled, out short VolumeLevelerEnabled,
                               out short DialogEnchancerEnabled, out short VirtualBassEnabled,
                               out short BassEnchancerEnabled, out short SpeakerVirtualizerEnabled,
                               out short HeadphoneVirtualizerEnabled, out short GEQEnabled, out short IEQEnabled,
                               out short AudioOptimizerEnabled, out short AudioRegulatorEnabled,
                               out short SurroundDecoderEnabled, out short VolumeMaximizerEnabled);
  }
}
