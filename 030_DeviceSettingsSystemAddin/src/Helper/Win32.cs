using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceSettingsSystemAddin.Helper
{
    /// <summary>
    /// kernel32 calls of AppExtention.VerifyUwp.
    /// </summary>
    public static class Win32
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetApplicationUserModelId(IntPtr hProcess, ref uint applicationUserModelIdLength, StringBuilder applicationUserModelId);
    }
}
