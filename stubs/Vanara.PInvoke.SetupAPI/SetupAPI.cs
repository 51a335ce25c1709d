// Replacement for the Vanara.PInvoke.SetupAPI package (not served): the same declarations of setupapi.dll's device
// enumeration, only the members the parts call. setupapi.dll is a Windows DLL: elsewhere each call throws
// DllNotFoundException, which the callers catch.
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Vanara.PInvoke
{
    public static class SetupAPI
    {
        private const string Lib = "setupapi.dll";

        public static DEVPROPKEY DEVPKEY_Device_HardwareIds = new DEVPROPKEY(new Guid(0xa45c254e, 0xdf1c, 0x4efd, 0x80, 0x20, 0x67, 0xd1, 0x46, 0xa8, 0x50, 0xe0), 3);

        [Flags]
        public enum DIGCF : uint
        {
            DIGCF_DEFAULT = 0x1,
            DIGCF_PRESENT = 0x2,
            DIGCF_ALLCLASSES = 0x4,
            DIGCF_PROFILE = 0x8,
            DIGCF_DEVICEINTERFACE = 0x10,
        }

        public enum DEVPROPTYPE : uint
        {
            DEVPROP_TYPE_STRING = 0x12,
            DEVPROP_TYPE_STRING_LIST = 0x2012,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SP_DEVINFO_DATA
        {
            public uint cbSize;
            public Guid ClassGuid;
            public uint DevInst;
            public IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct DEVPROPKEY
        {
            public Guid fmtid;
            public uint pid;

            public DEVPROPKEY(Guid fmtid, uint pid)
            {
                this.fmtid = fmtid;
                this.pid = pid;
            }
        }

        public class SafeHDEVINFO : SafeHandleZeroOrMinusOneIsInvalid
        {
            public SafeHDEVINFO() : base(true)
            {
            }

            public static implicit operator IntPtr(SafeHDEVINFO h) => h?.DangerousGetHandle() ?? IntPtr.Zero;

            protected override bool ReleaseHandle() => SetupDiDestroyDeviceInfoList(handle);
        }

        [DllImport(Lib, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern SafeHDEVINFO SetupDiGetClassDevs(ref Guid ClassGuid, string Enumerator, IntPtr hwndParent, DIGCF Flags);

        [DllImport(Lib, SetLastError = true)]
        public static extern bool SetupDiDestroyDeviceInfoList(IntPtr DeviceInfoSet);

        [DllImport(Lib, SetLastError = true)]
        public static extern bool SetupDiEnumDeviceInfo(SafeHDEVINFO DeviceInfoSet, uint MemberIndex, ref SP_DEVINFO_DATA DeviceInfoData);

        [DllImport(Lib, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool SetupDiGetDeviceProperty(SafeHDEVINFO DeviceInfoSet, ref SP_DEVINFO_DATA DeviceInfoData, ref DEVPROPKEY PropertyKey,
            out DEVPROPTYPE PropertyType, IntPtr PropertyBuffer, uint PropertyBufferSize, out uint RequiredSize, uint Flags = 0);

        [DllImport(Lib, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool SetupDiClassGuidsFromName(string ClassName, [Out] Guid[] ClassGuidList, uint ClassGuidListSize, out uint RequiredSize);
    }
}
