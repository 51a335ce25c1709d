/*
 * Reads and sets an audio enhancement mode through three functions of HarmonyAudio.dll, loaded
 * from the assembly directory at run time. IsMaxxWaveSupported checks an installer result value in
 * the default user hive and initializes the library. The get and set methods then read or change
 * the mode: 0 means off, and positive values map to names through the DolbyRuntimeDefs tables.
 * UpdateLastMode keeps mLastMode and a per-user registry copy of the last non-zero mode, so
 * turning the feature back on restores the mode that was last in use.
 */
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
    /// <summary>
    /// These extern signatures are passed only as templates to CreatePInvokeMethod below, which
    /// gets the real DLL path as a separate argument.
    /// </summary>
    class MaxxWaveMethodTemplate
    {
        [DllImport("JustTemplate.dll")]
        public static extern int GetCurrentAudioMode();
        
        [DllImport("JustTemplate.dll")]
        public static extern int SetCurrentAudioMode(int type);

        [DllImport("JustTemplate.dll")]
        public static extern int HarmonyAudioInit();
    }

    public class MaxxWaveControl
    {
        private static string HarmonyAudioPath()
        {
            return DolbyRuntimeDefs.AssemblyDir + "\\" + "HarmonyAudio.dll";
        }

        private delegate int GetCurrentAudioModeDelegate();
        private delegate int SetCurrentAudioModeDelegate(int type);
        private delegate int HarmonyAudioInitDelegate();

        /// <summary>
        /// Static initializers run on first use of the class, so a failure building these delegates
        /// surfaces then as a type initialization exception.
        /// </summary>
        private static GetCurrentAudioModeDelegate GetCurrentAudioMode = RuntimeFullPathDllImport<GetCurrentAudioModeDelegate>.CreatePInvokeMethod(HarmonyAudioPath(), MaxxWaveMethodTemplate.GetCurrentAudioMode);
        private static SetCurrentAudioModeDelegate SetCurrentAudioMode = RuntimeFullPathDllImport<SetCurrentAudioModeDelegate>.CreatePInvokeMethod(HarmonyAudioPath(), MaxxWaveMethodTemplate.SetCurrentAudioMode);
        private static HarmonyAudioInitDelegate HarmonyAudioInit = RuntimeFullPathDllImport<HarmonyAudioInitDelegate>.CreatePInvokeMethod(HarmonyAudioPath(), MaxxWaveMethodTemplate.HarmonyAudioInit);

        /// <summary>
        /// Stays -1 until UpdateLastMode succeeds; after that it holds the last non-zero mode,
        /// defaulting to 2.
        /// </summary>
        private static int mLastMode = -1;
             
        /// <summary>
        /// Supported only if the "Error Code" value exists and parses to 0, initialization is
        /// called, and the current mode read afterwards is non-negative. A missing key or value, a
        /// non-zero code, a negative mode or an exception gives false.
        /// </summary>
        public static bool IsMaxxWaveSupported()
        {
            try
            {
                string tag = @".DEFAULT\Software\Waves Audio\Installer";
                RegistryKey subKey = Registry.Users.OpenSubKey(tag);
                if (subKey == null)
                {
                    return false;
                }
                string param = "Error Code";
                object ans = subKey.GetValue(param);
                subKey.Close();
                if (ans == null)
                {
                    return false;
                }
                int ansInt;
                if (int.TryParse(ans.ToString(), out ansInt) == true && ansInt == 0)
                {
                    HarmonyAudioInit.Invoke();
                    if(UpdateLastMode() < 0)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Error while detecting tag: System.Audio.MaxxAudio" + e.Message);
            }
            return false;
        }
        
        /// <summary>
        /// "True" only for a positive mode; a failed read returns -1 and so gives "False".
        /// </summary>
        public static string GetMaxxEnabled()
        {
            int mode = UpdateLastMode();
            return DolbyHelper.BoolStr(mode > 0);
        }

        /// <summary>
        /// "true" restores the remembered mode, refreshed just before; for example, a current mode
        /// of 0 with 3 stored sets mode 3. "false" sets 0. Any other string does nothing. It always
        /// returns 0, and failures are only logged.
        /// </summary>
        public static int SetMaxxEnabled(string value)
        {
            UpdateLastMode();
            try
            {
                if (string.Compare(value.ToLower(), "true") == 0)
                {
                    SetCurrentAudioMode.Invoke(mLastMode);
                }
                else if (string.Compare(value.ToLower(), "false") == 0)
                {
                    SetCurrentAudioMode.Invoke(0);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("SetMaxxEnabled failed: " + e.Message);
            }
            return 0;
        }

        /// <summary>
        /// Returns the name of the remembered mode rather than the current one, so it still gives a
        /// name while the feature is off.
        /// </summary>
        public static string GetMaxxMode()
        {
            UpdateLastMode();
            return DolbyRuntimeDefs.MaxxMode[mLastMode];
        }

        /// <summary>
        /// Maps the name to a number through MaxxNum and sets it, then refreshes so the new mode is
        /// remembered. Any exception from the lookup or the call gives -1.
        /// </summary>
        public static int SetMaxxMode(string value)
        {
            try
            {
                int mode = DolbyRuntimeDefs.MaxxNum[value];
                SetCurrentAudioMode.Invoke(mode);
                UpdateLastMode();
            }
            catch(Exception e)
            {
                LogUtil.Logger.Error(e.Message);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the library's current mode. A negative result is returned at once and nothing is
        /// stored. Otherwise the stored MaxxAudioMode, 2 if absent, is replaced by the current mode
        /// when that is non-zero, then written back. For example, current 0 with 3 stored leaves 3,
        /// and current 4 stores 4.
        /// </summary>
        private static int UpdateLastMode()
        {
            int nMode = -1; 
            try
            {
                nMode = GetCurrentAudioMode.Invoke();            
                if(nMode < 0)
                {
                    return nMode;
                }
                // read last mode from registry
                RegistryKey confKey = Registry.CurrentUser.CreateSubKey(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby");
                if (confKey != null)
                {
                    // The int cast throws if the stored value is not a DWORD; the catch logs it,
                    // the key is left open, and nMode is still returned.
                    mLastMode = (int)confKey.GetValue("MaxxAudioMode", 2);
                    mLastMode = nMode > 0 ? nMode : mLastMode;
                    confKey.SetValue("MaxxAudioMode", mLastMode);
                    confKey.Close();
                }
                LogUtil.Logger.Info(string.Format("Current Mode: {0}, Last Mode: {1}", nMode, mLastMode));
            }
            catch(Exception e)
            {
                LogUtil.Logger.Error(e.Message);
            }
            return nMode;
        }
    }
}
