/*
 * A four-byte union: every field sits at offset 0, so writing one field overwrites the bits that
 * all the others read.
 */
using System.Runtime.InteropServices;

namespace DDPASL
{
  [StructLayout(LayoutKind.Explicit, Pack = 4, Size = 4)]
  public struct __MIDL___MIDL_itf_DS1PCAPI_0001_0072_0001
  {
    [FieldOffset(0)]
    public uint m_volumeSlider;

    [FieldOffset(0)]
    public float m_enhancementSlider;

    [FieldOffset(0)]
    public float m_speakerVirtualizerSlider;

    [FieldOffset(0)]
    public uint m_EQ_unused;
  }
}
