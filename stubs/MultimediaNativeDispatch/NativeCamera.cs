// Stand-in for the camera driver layer (the product's native dispatch assembly): the built-in cameras named in
// coreinfo.xml, each with a privacy shutter state kept in HKCU\Software\Evritra\StandIn\Camera (value per
// friendly name, 0 = off, 1 = on), so a set is seen by the next get, also from another process.
using Microsoft.Win32;

namespace Evritra.Multimedia.Native.Dispatch
{
    public class NativeCamera
    {
        private const string KeyPath = @"Software\Evritra\StandIn\Camera";

        public bool IsCamera(string friendlyName)
        {
            return !string.IsNullOrEmpty(friendlyName) && friendlyName != "NULL";
        }

        public string GetCameraProvider(string friendlyName)
        {
            return IsCamera(friendlyName) ? "Stand-in" : string.Empty;
        }

        public string GetCameraHardwareId(string friendlyName)
        {
            return IsCamera(friendlyName) ? @"USB\VID_0000&PID_0000" : string.Empty;
        }

        /// <summary>0 on success, -1 when the name is no camera or the state is not 0/1.</summary>
        public int SetPrivacy(string friendlyName, int state)
        {
            if (!IsCamera(friendlyName) || (state != 0 && state != 1))
                return -1;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(friendlyName, state);
            }
            return 0;
        }

        /// <summary>Fills state with 0/1 and returns 0; -1 (state untouched) when the name is no camera.</summary>
        public int GetPrivacy(string friendlyName, ref int state)
        {
            if (!IsCamera(friendlyName))
                return -1;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                state = key == null ? 0 : (int)key.GetValue(friendlyName, 0);
            }
            return 0;
        }
    }
}
