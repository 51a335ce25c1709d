// Stand-in for the camera driver layer (the product's native dispatch assembly). The machine's cameras are the
// subkeys of HKCU\Software\Evritra\StandIn\Camera, named by friendly name (as the WinRT stand-in enumerates them;
// when the key is absent, one front camera "Integrated Camera"); each keeps its privacy shutter state in "Privacy"
// (0 = off, 1 = on), so a set is seen by the next get, also from another process.
using Microsoft.Win32;

namespace Evritra.Multimedia.Native.Dispatch
{
    public class NativeCamera
    {
        private const string KeyPath = @"Software\Evritra\StandIn\Camera";
        private const string DefaultCamera = "Integrated Camera";

        public bool IsCamera(string friendlyName)
        {
            if (string.IsNullOrEmpty(friendlyName))
                return false;
            using (RegistryKey cameras = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                if (cameras == null)
                    return friendlyName == DefaultCamera;
                using (RegistryKey camera = cameras.OpenSubKey(friendlyName))
                    return camera != null;
            }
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
            using (RegistryKey camera = Registry.CurrentUser.CreateSubKey(KeyPath + @"\" + friendlyName))
            {
                if (friendlyName == DefaultCamera && camera.GetValue("Panel") == null)
                    camera.SetValue("Panel", "Front");
                camera.SetValue("Privacy", state);
            }
            return 0;
        }

        /// <summary>Fills state with 0/1 and returns 0; -1 (state untouched) when the name is no camera.</summary>
        public int GetPrivacy(string friendlyName, ref int state)
        {
            if (!IsCamera(friendlyName))
                return -1;
            using (RegistryKey camera = Registry.CurrentUser.OpenSubKey(KeyPath + @"\" + friendlyName))
            {
                state = camera == null ? 0 : (int)camera.GetValue("Privacy", 0);
            }
            return 0;
        }
    }
}
