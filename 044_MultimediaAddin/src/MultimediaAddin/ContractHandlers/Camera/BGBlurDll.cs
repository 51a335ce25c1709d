/*
 * Describes the background-blur profile exchanged with RtsBgBlur.dll, which is looked up in this
 * assembly's directory, and packs its fields into one 32-bit word. GetBlurProfile fills an IntPtr
 * by reference, and SetBlurProfile writes a single key/value pair.
 */
using Evritra.VantageService.Utilities.LogUtil;
using System;
using System.Runtime.InteropServices;

namespace MultimediaAddin.ContractHandlers.Camera
{
    class BGBlurDll
    {
        /// <summary>
        /// Every field sits at offset 0, so data and the four private uints are the same 32 bits,
        /// and each property reads or writes only its own bit range of that word. For example, data
        /// = 0x19 (binary 11001) gives mode 1, ctrl 1, cap 1 and reserved 0.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct BgData
        {
            [FieldOffset(0)]
            public int data;

            [FieldOffset(0)]
            uint _mode;
            [FieldOffset(0)]
            uint _ctrl;
            [FieldOffset(0)]
            uint _cap;
            [FieldOffset(0)]
            uint _reserved;

            /// <summary>
            /// 0: Disable
            /// 1: Blur
            /// 2: Image
            /// 3: Unknown
            /// </summary>
            public uint mode
            {
                get { return _mode & 0x07; }
                // Clears bits 0-2 and then ORs in the low three bits of value, leaving the ctrl,
                // cap and reserved bits untouched.
                set { _mode = (uint)((_mode & ~(ulong)0x07) | (value & 0x07)); }
            }

            /// <summary>
            /// 0: Disable
            /// 1: Enable
            /// </summary>
            public uint ctrl
            {
                get { return (_ctrl >> 3) & 0x01; }
                // Only bit 3 changes. Any value other than 0 or 1 is reduced to its lowest bit
                // first, so 2 clears the flag and 3 sets it.
                set { _ctrl = (uint)((_ctrl & ~(ulong)0x08) | ((value & 0x01) << 3)); }
            }

            /// <summary>
            /// 0: not supportted
            /// 1: supported
            /// </summary>
            public uint cap
            {
                get { return (_cap >> 4) & 0x01; }
                set { _cap = (uint)((_cap & ~(ulong)0x10) | ((value & 0x01) << 4)); }
            }

            //Background image index, from bit 5
            public uint reserved
            {
                get { return (_reserved >> 5) & 0x0FFFFFFF; }
                // The value is shifted into bits 5 and up, while bits 0-4 keep mode, ctrl and cap.
                set { _reserved = (uint)((_reserved & ~(ulong)0xFFFFFFE0) | ((value & 0x0FFFFFFF) << 5)); }
            }
        }

        [DllImport("RtsBgBlur.dll", CallingConvention = CallingConvention.Cdecl)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        public static extern Int32 GetBlurProfile(ref IntPtr data);

        [DllImport("RtsBgBlur.dll", CallingConvention = CallingConvention.Cdecl)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
        public static extern Int32 SetBlurProfile(Int32 key, Int32 value);
    }
}
