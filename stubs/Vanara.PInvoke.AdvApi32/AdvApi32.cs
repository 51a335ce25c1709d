// Stand-in for the Vanara.PInvoke.AdvApi32 package (not served): the token call 013's process helpers make. It calls
// advapi32.dll as the package does, so it works on Windows only.
using System;
using System.Runtime.InteropServices;

namespace Vanara.PInvoke
{
    public static class AdvApi32
    {
        [Flags]
        public enum TokenAccess : uint
        {
            TOKEN_QUERY = 0x0008,
        }

        /// <summary>An owned token handle, closed when disposed.</summary>
        public class SafeHTOKEN : SafeHANDLE
        {
            public SafeHTOKEN() : base()
            {
            }

            protected override bool InternalReleaseHandle() => Kernel32.CloseHandle(handle);
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool OpenProcessToken(IntPtr processHandle, TokenAccess desiredAccess, out SafeHTOKEN tokenHandle);
    }
}
