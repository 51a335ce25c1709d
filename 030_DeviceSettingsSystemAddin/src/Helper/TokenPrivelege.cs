/*
 * Packed without padding: a 4-byte count, an 8-byte LUID and 4-byte attributes, 16 bytes in total.
 */
using System.Runtime.InteropServices;

namespace DeviceSettingsSystemAddin.Helper
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct TokenPrivelege {
        public int Count;
        public long Luid;
        public int Attr;
    }
}
