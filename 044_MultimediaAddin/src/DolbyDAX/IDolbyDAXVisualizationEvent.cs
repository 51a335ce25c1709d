/*
 * Callback for IDolbyDAXAdvanced.RegisterVisualizationCallback; each call delivers the gain and
 * excitation arrays together.
 */
using System.Runtime.InteropServices;

namespace DolbyDAX
{
  [Guid("156AB8DE-D8FD-406E-910B-7ABC935F2E28")]
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDolbyDAXVisualizationEvent
  {
    void OnVisualizationChanged(float[] gains, float[] excitations);
  }
}
