/*
 * Finds a native keyboard-utility library through the registry and calls its exported functions by
 * name, turning each result into a BaseUtilErrorCode. Every public wrapper follows the same path:
 * GetRainbowDllPath resolves and checks the file, GetBaseUtilityAPIAddress validates its
 * signature, loads it into the shared static DLL_HANDLE and binds the export to a delegate, the
 * delegate is invoked, and FreeHandle maps the bool result and unloads the library. Because the
 * handle is static and reset to zero after each successful call, the next call loads and validates
 * the library again. IsExecutable2 uses the same machinery with a library beside this assembly,
 * and WindowWrapper exposes a raw window handle as an IWin32Window.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using Evritra.VantageService.Utilities;
using System.IO;
using System.Windows.Forms;
using Evritra.CertificateValidation;

namespace IdeaKBDManagerAddin.Entry
{
    /// <summary>
    /// The static members hold all of the native-library state, so every instance and every caller
    /// works on the same loaded module; Dispose on any instance unloads it for all of them.
    /// </summary>
    internal class BaseUtilityAPI : IDisposable
    {
        /// <summary>
        /// Zero means nothing is loaded. While it is non-zero, GetBaseUtilityAPIAddress reuses the
        /// loaded module instead of validating and loading again, so every path that finishes a
        /// call must reset it through FreeHandle or Dispose.
        /// </summary>
        static IntPtr DLL_HANDLE = IntPtr.Zero;

        #region registry constants

        const string REG_LOCAL_MACHINE_ROOT = @"HKEY_LOCAL_MACHINE\";
        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE whose default value holds the full path of the native
        /// library; the named values below are read from the same key.
        /// </summary>
        const string REG_BASEUTIL_DLL_PATH_REG = @"SYSTEM\CurrentControlSet\Services\TPHKLOAD\Settings";
        /// <summary>
        /// Named value holding the path read by GetAppSelDlgInstallPath on non-ARM machines, and
        /// only tested for presence on ARM.
        /// </summary>
        const string REG_BASEUTIL_APPSELDLG_DLL_PATH_NAME = @"AppSelDlg";
        const string REG_BASEUTIL_VOIP_DLL_PATH_NAME = @"VoipDll";
        /// <summary>
        /// On ARM the library is not taken from the registry; it is expected under this file name
        /// in the directory of the executing assembly.
        /// </summary>
        const string ARM_RAINBOW_DLL = @"rainbow.dll";

        #endregion

        /// <summary>
        /// Sets strInstallDir to the directory of the registered library, with a trailing
        /// backslash. On ARM nothing is read and strInstallDir is left as the caller passed it, yet
        /// SUCCESS is still returned.
        /// </summary>
        public static BaseUtilErrorCode GetRainbowDllInstallDirectory(ref string strInstallDir)
        {
            BaseUtilErrorCode lRetVal = BaseUtilErrorCode.SUCCESS;

            if (!Evritra.VantageService.Utilities.DeviceInformation.Device.Processor.ProcessorArchitecture.Equals(@"arm", StringComparison.InvariantCultureIgnoreCase))
            {
                StringBuilder strbldPath = new StringBuilder(255);
                // A null value name reads the key's default value. GetValue gives null when the
                // key is missing and the supplied empty string when the value is missing, and
                // IsNullOrEmpty treats both as not found.
                string strIni = (string)Microsoft.Win32.Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, null, string.Empty);

                if (string.IsNullOrEmpty(strIni))
                {
                    lRetVal = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                }
                else
                {
                    // GetLongPathName expands 8.3 short names into the 255-character buffer and
                    // returns 0 on failure, for example when the file does not exist.
                    if (NativeMethods.GetLongPathName(strIni, strbldPath, strbldPath.Capacity) == 0)
                    {
                        // The buffer is still empty after a failed expansion, so inserting at 0
                        // falls back to the raw registry string.
                        strbldPath.Insert(0, strIni);
                    }

                    strInstallDir = Path.GetDirectoryName(strbldPath.ToString()) + @"\";
                }
            }
            LogUtil.Logger.Info("Returned " + lRetVal.ToString());
            return lRetVal;
        }

        /// <summary>
        /// Sets strInstallPath to a file path, not a directory. On ARM the path is the fixed
        /// library name beside this assembly and the registry value is only tested for presence.
        /// Elsewhere the path comes from the AppSelDlg value, expanded to its long form.
        /// </summary>
        public static BaseUtilErrorCode GetAppSelDlgInstallPath(ref string strInstallPath)
        {
            BaseUtilErrorCode lRetVal = BaseUtilErrorCode.SUCCESS;

            if (Evritra.VantageService.Utilities.DeviceInformation.Device.Processor.ProcessorArchitecture.Equals(@"arm", StringComparison.InvariantCultureIgnoreCase))
            {
                // strInstallPath is assigned before the registry test, so on ARM the caller
                // receives this path even when REGISTRY_PATH_NOT_FOUND is returned.
                strInstallPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + ARM_RAINBOW_DLL;
                if (string.IsNullOrEmpty((string)Microsoft.Win32.Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, REG_BASEUTIL_APPSELDLG_DLL_PATH_NAME, string.Empty)))
                {
                    lRetVal = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                }
            }
            else
            {
                StringBuilder strbldPath = new StringBuilder(255);
                string strIni = (string)Microsoft.Win32.Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, REG_BASEUTIL_APPSELDLG_DLL_PATH_NAME, string.Empty);

                if (string.IsNullOrEmpty(strIni))
                {
                    lRetVal = BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                }
                else
                {
                    if (NativeMethods.GetLongPathName(strIni, strbldPath, strbldPath.Capacity) == 0)
                    {
                        strbldPath.Insert(0, strIni);
                    }

                    // Unlike GetRainbowDllInstallDirectory, the full expanded path is returned
                    // without taking its directory.
                    strInstallPath = strbldPath.ToString();
                }
            }
            LogUtil.Logger.Info("Returned " + lRetVal.ToString());
            return lRetVal;
        }

        /// <summary>
        /// Resolves the path that every rainbow-based wrapper loads and confirms that the file
        /// exists. fullPath is always assigned, empty on the registry-failure returns and the
        /// resolved path on DLL_NOT_FOUND, so callers must check the returned code before using it.
        /// </summary>
        private static BaseUtilErrorCode GetRainbowDllPath(out string fullPath)
        {
            string strPath = string.Empty;
            // An out parameter has to be assigned on every return path, including the early
            // registry-failure returns below.
            fullPath = strPath;

            if (Evritra.VantageService.Utilities.DeviceInformation.Device.Processor.ProcessorArchitecture.Equals(@"arm", StringComparison.InvariantCultureIgnoreCase))
            {
                strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\" + ARM_RAINBOW_DLL;

                // Even though the ARM path does not come from the registry, a missing or empty
                // default value still stops the call here, so the registry key acts as an
                // installation marker.
                if (string.IsNullOrEmpty((string)Microsoft.Win32.Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, null, string.Empty)))
                {
                    LogUtil.Logger.Info("BaseUtillity registry path is not found or empty in registry");
                    return BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                }
            }
            else
            {

                StringBuilder strbldPath = new StringBuilder(255);
                string strIni = (string)Microsoft.Win32.Registry.GetValue(REG_LOCAL_MACHINE_ROOT + REG_BASEUTIL_DLL_PATH_REG, null, string.Empty);

                if (string.IsNullOrEmpty(strIni))
                {
                    LogUtil.Logger.Info("BaseUtillity registry path is not found or empty in registry");
                    return BaseUtilErrorCode.REGISTRY_PATH_NOT_FOUND;
                }

                // Same long-name expansion and raw-string fallback as in
                // GetRainbowDllInstallDirectory, but the full file path is kept.
                if (NativeMethods.GetLongPathName(strIni, strbldPath, strbldPath.Capacity) == 0)
                {
                    strbldPath.Insert(0, strIni);
                }

                strPath = strbldPath.ToString();
            }

            fullPath = strPath;
            // Runs for both architectures and is the only existence check before loading; a
            // missing file gives DLL_NOT_FOUND rather than a LoadLibrary failure later.
            if (!File.Exists(fullPath))
            {
                LogUtil.Logger.Info("No Base Utility DLL present, Please check Base Utility driver installed.");
                return BaseUtilErrorCode.DLL_NOT_FOUND;
            }

            return BaseUtilErrorCode.SUCCESS;
        }

        /// <summary>
        /// Logs the code with the caller's name and passes it through unchanged, so a wrapper can
        /// log and return in a single statement.
        /// </summary>
        private static BaseUtilErrorCode ReturnAndAddLog(BaseUtilErrorCode Error, string funName)
        {
            LogUtil.Logger.Info("BaseUtillityInterface -- " + funName + " Returned Error: " + Error);
            return Error;
        }

        /// <summary>
        /// A null delegate stands for any failure in GetBaseUtilityAPIAddress, including a failed
        /// signature check or a failed load, so all of these are reported as DLL_METHOD_NOT_FOUND.
        /// </summary>
        private static BaseUtilErrorCode BaseAPIIsNull(object obj)
        {
            if (obj == null)
            {
                return ReturnAndAddLog(BaseUtilErrorCode.DLL_METHOD_NOT_FOUND, "BaseAPIIsNull");
            }

            return BaseUtilErrorCode.SUCCESS;
        }

        /// <summary>
        /// Maps the native bool to SUCCESS or FAILED, then unloads the shared module and resets the
        /// handle. It must run only after the delegate has been invoked, because unloading
        /// invalidates the function pointer it was built from.
        /// </summary>
        private static BaseUtilErrorCode FreeHandle(bool bAPIRet, string funName)
        {
            BaseUtilErrorCode iErrorCode;
            if (bAPIRet)
            {
                iErrorCode = BaseUtilErrorCode.SUCCESS;
            }
            else
            {
                iErrorCode = BaseUtilErrorCode.FAILED;
            }
            if (DLL_HANDLE != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(DLL_HANDLE);
                LogUtil.Logger.Info("BaseUtillityInterface -- " + funName + " Unloaded BaseUtility DLL");
            }
            // Reset even when nothing was loaded, so the next call always starts from an unloaded
            // state.
            DLL_HANDLE = IntPtr.Zero;

            return iErrorCode;
        }

        /// <summary>
        /// Returns a delegate of the given type bound to export strAPI, or null on any failure.
        /// When a handle is already held, the signature check and LoadLibrary are skipped and the
        /// export is looked up in the module already loaded, whatever strDLL names.
        /// </summary>
        private static Delegate GetBaseUtilityAPIAddress(string strDLL, string strAPI, Type type)
        {
            if (DLL_HANDLE == IntPtr.Zero)
            {
                // The file's signature is checked before it is loaded; any status other than Pass
                // returns null without loading anything, so DLL_HANDLE stays zero.
                if (FileValidator.GetTrustStatus(strDLL) != TrustStatus.Pass)
                {
                    LogUtil.Logger.Error("Certificate validation failed - " + strDLL);
                    return null;

                }

                DLL_HANDLE = NativeMethods.LoadLibrary(strDLL);
                // Read immediately after LoadLibrary so that the code belongs to that call; it is
                // written to the error log on success as well as on failure.
                int errorCode = Marshal.GetLastWin32Error();
                LogUtil.Logger.Error("GetBaseUtilityAPIAddress GetLastWin32Error - " + errorCode);
                if (DLL_HANDLE == IntPtr.Zero)
                {
                    LogUtil.Logger.Error("Failed to load " + strDLL);
                    return null;
                }
            }
            // Export names are matched exactly as spelled in the constants below; a misspelling
            // surfaces as a null delegate and DLL_METHOD_NOT_FOUND.
            IntPtr pAddr = NativeMethods.GetProcAddress(DLL_HANDLE, strAPI);
            if (pAddr == IntPtr.Zero)
            {
                LogUtil.Logger.Error("Failed to locate method " + DLL_HANDLE.ToString());
                return null;
            }
            LogUtil.Logger.Info("DLL Load successful : " + strDLL);
            // The delegate type must match the export's native signature, because the marshaller
            // converts arguments based only on that type.
            return Marshal.GetDelegateForFunctionPointer(pAddr, type);
        }

        #region Base Utility API

        /// <summary>
        /// The bool returns and parameters in these delegates are marshalled as the 4-byte Win32
        /// BOOL by default, and each ref UInt32 passes a pointer to a 32-bit value that the export
        /// can write.
        /// </summary>
        public delegate bool LFPGETFNSTATE(ref UInt32 pState);
        public delegate bool LFPGETFNASCTRLSTATE(ref UInt32 pState);
        public delegate bool LFPSETFNASCTRL(UInt32 pValue);
        public delegate bool LFPCAPABILTIY(ref UInt32 pCapabiltyBit);
        /// <summary>
        /// bEnable goes in by value, while bReboot is passed by reference so the export can report
        /// whether a restart is needed.
        /// </summary>
        public delegate bool LFPSELECTPRIMARYFUNCTION(bool bEnable, ref bool bReboot);

        public delegate bool LFPGETPRIMARYFUNCTION(ref bool bEnable);

        public delegate bool LFPENABLEFNSTICKKEY(bool bEnable);
        public delegate bool LFPLOCKFNLOCK(bool bLock);
        public delegate bool LFPRESTARTMACHINE();
        public delegate bool LFPGETKBDLAYOUTOPTIONS(ref UInt32 pOptions);
        public delegate bool LFPGETKBDVERSION(ref UInt32 pVersion);
        public delegate bool LFPGETFNKEYLOCATION(ref bool bSwapped);
        public delegate bool LFPSETFNKEYLOCATION(bool bSwap, ref bool bReboot);
        /// <summary>
        /// The file name is passed as a pointer to a null-terminated UTF-16 string.
        /// </summary>
        public delegate bool LFPISEXECUTABLE([MarshalAs(UnmanagedType.LPWStr)] String fileName);

        /// <summary>
        /// Export names resolved by GetProcAddress in the library found by GetRainbowDllPath, or in
        /// CallHelper.dll for IsExecutable2.
        /// </summary>
        const string BASEUTILAPI_CAPABILITY = @"GetFunctionCapability";
        const string BASEUTILAPI_GETFNSTATE = @"GetFnState";
        const string BASEUTILAPI_SELECTPRIMARYFUNCTION = @"SelectPrimaryFunction";
        const string BASEUTILAPI_ENABLEFNSTICKKEY = @"EnableFnSticky";
        const string BASEUTILAPI_LOCKFNLOCK = @"LockFnLock";
        const string BASEUTILAPI_RESTARTMACHINE = @"RestartMachine";
        const string BASEUTILAPI_GETKBDLAYOUTOPTIONS = @"GetKeyboardLayoutOptions";
        const string BASEUTILAPI_GETKBDVERSION = @"GetKeyboardVersion";
        const string BASEUTILAPI_GETFNASCTRLSTATE = @"GetFnAsCtrlState";
        const string BASEUTILAPI_SETFNASCTRL = @"SetFnAsCtrl";
        const string BASEUTILAPI_GETFNKEYLOCATION = @"GetFnKeyLocation";
        const string BASEUTILAPI_SETFNKEYLOCATION = @"SetFnKeyLocation";
        const string BASEUTILAPI_ISEXECUTABLE = @"IsWindowsExecutable";
        const string BASEUTILAPI_GETSHADOWCONFIG = "GetShadowConfig";
        const string BASEUTILAPI_ENABLE_PASSWORDPRIVACY = "EnablePasswordPrivacy";
        const string BASEUTILAPI_SETSHADOWLEVEL = "SetShadowLevel";

        /// <summary>
        /// Holds the same file name as ARM_RAINBOW_DLL.
        /// </summary>
        const string BASEUTIL_DLL_NAME = @"rainbow.dll";

        const string BASEUTILAPI_GETVOIPSUPPORTAPPLIST = @"UT_IF_GetSupportedAppList";
        const string BASEUTILAPI_GETVOIPSUPPORTAPPCOUNT = @"UT_IF_GetSupportedAppCount";
        const string BASEUTILAPI_GETVOIPKBDVERSION = @"UT_IF_GetKeyboardVersion";
        /// <summary>
        /// Holds the same export name as BASEUTILAPI_GETVOIPKBDVERSION.
        /// </summary>
        const string BASEUTILAPI_GETKEYBOARDVERSION = @"UT_IF_GetKeyboardVersion";
        const string BASEUTILAPI_GETVOIPUSERSELECTEDAPP = @"UT_IF_GetUserSelectedApp";
        const string BASEUTILAPI_GETVOIPALLSETTINGS = @"UT_IF_GetFuncReturnValues";
        const string BASEUTILAPI_SETVOIPUSERSELECTEDAPP = @"UT_IF_SetUserSelectedApp";
        const string VOIP_DLL_NAME = @"UtilityVoipInterface.dll";

        /// <summary>
        /// Reads the function-key state into state. This is the sequence every wrapper below
        /// repeats: resolve the path, bind the export, invoke it, then FreeHandle. Any failure
        /// before the invocation returns early with a logged code, and any exception becomes
        /// DLL_EXCEPTION.
        /// </summary>
        public static BaseUtilErrorCode GetFunctionState(ref uint state)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;
            // Frame 0 is this method, so funName is its own name and is used only to label log
            // lines.
            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                // Any code other than SUCCESS here means nothing has been loaded yet, so returning
                // needs no cleanup.
                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPGETFNSTATE pGetFnState = (LFPGETFNSTATE)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_GETFNSTATE, typeof(LFPGETFNSTATE));
                iErrorCode = BaseAPIIsNull(pGetFnState);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                // state is passed by reference to the export, and the value it holds afterwards is
                // logged whether or not the call reported success.
                bool bAPIRet = pGetFnState(ref state);
                LogUtil.Logger.Info(string.Format("BaseUtilityInterface {0} - {1}", funName, state));
                // The returned code reflects only the export's bool: true gives SUCCESS and false
                // gives FAILED.
                iErrorCode = FreeHandle(bAPIRet, funName);
                
            }
            catch
            {
                // The catch path does not go through FreeHandle, so a library that was already
                // loaded when the exception was thrown stays loaded.
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Asks the rainbow library whether fileName is a Windows executable. The yes-or-no answer
        /// is carried by the code itself: SUCCESS for true, FAILED for false, and other codes when
        /// the export could not be reached.
        /// </summary>
        public static BaseUtilErrorCode IsExecutable(string fileName)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPISEXECUTABLE pGetFnState = (LFPISEXECUTABLE)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_ISEXECUTABLE, typeof(LFPISEXECUTABLE));
                iErrorCode = BaseAPIIsNull(pGetFnState);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                // fileName is marshalled as a wide string and is not checked here, so a null value
                // reaches the export as a null pointer.
                bool bAPIRet = pGetFnState(fileName);

                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Does the same check as IsExecutable, but through CallHelper.dll located beside this
        /// assembly instead of the registry-resolved library. The path is not checked for existence
        /// first, so a missing file surfaces as a failed signature check or a failed load and is
        /// reported as DLL_METHOD_NOT_FOUND.
        /// </summary>
        public static BaseUtilErrorCode IsExecutable2(string fileName)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            // Built from the executing assembly's location, so the helper library must be deployed
            // in the same directory.
            string strPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\CallHelper.dll";
            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                // Unload any library left loaded by an earlier call, so CallHelper.dll is checked and loaded.
                FreeHandle(true, funName);
                LFPISEXECUTABLE pGetFnState = (LFPISEXECUTABLE)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_ISEXECUTABLE, typeof(LFPISEXECUTABLE));
                iErrorCode = BaseAPIIsNull(pGetFnState);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    // CallHelper.dll may be loaded without the export: unload it so later calls load and check their own library.
                    FreeHandle(false, funName);
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                // true gives SUCCESS and false gives FAILED, the same mapping used by
                // IsExecutable.
                bool bAPIRet = pGetFnState(fileName);

                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Reads the keyboard layout option bits into options, following the same load, call and
        /// unload sequence as GetFunctionState.
        /// </summary>
        public static BaseUtilErrorCode GetKeyboardLayoutOptions(ref uint options)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;
            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPGETKBDLAYOUTOPTIONS pGetKbdLayoutOptions = (LFPGETKBDLAYOUTOPTIONS)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_GETKBDLAYOUTOPTIONS, typeof(LFPGETKBDLAYOUTOPTIONS));
                iErrorCode = BaseAPIIsNull(pGetKbdLayoutOptions);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                // options is written only by the export, and nothing here clears it first, so
                // after a failure the caller should rely on the returned code rather than on the
                // value.
                bool bAPIRet = pGetKbdLayoutOptions(ref options);
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Reads the keyboard version into version and logs the value that comes back, following
        /// the same sequence as GetFunctionState.
        /// </summary>
        public static BaseUtilErrorCode GetKeyboardVersion(ref uint version)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;
            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPGETKBDVERSION pGetKbdVersion = (LFPGETKBDVERSION)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_GETKBDVERSION, typeof(LFPGETKBDVERSION));
                iErrorCode = BaseAPIIsNull(pGetKbdVersion);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pGetKbdVersion(ref version);
                LogUtil.Logger.Info(string.Format("BaseUtilityInterface {0} - {1}", funName, version));
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Reads the state of the Fn-as-Ctrl setting into state and logs it, using the same
        /// sequence as GetFunctionState.
        /// </summary>
        public static BaseUtilErrorCode GetFnAsCtrlState(ref uint state)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;
            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPGETFNASCTRLSTATE pGetFnAsCtrlState = (LFPGETFNASCTRLSTATE)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_GETFNASCTRLSTATE, typeof(LFPGETFNASCTRLSTATE));
                iErrorCode = BaseAPIIsNull(pGetFnAsCtrlState);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pGetFnAsCtrlState(ref state);
                LogUtil.Logger.Info(string.Format("BaseUtilityInterface {0} - {1}", funName, state));
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Passes value unchanged to the native setter. Any range or meaning checks happen in the
        /// export, and this wrapper reports only its bool result.
        /// </summary>
        public static BaseUtilErrorCode SetFnAsCtrl(uint value)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;
            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPSETFNASCTRL pSetFnAsCtrl = (LFPSETFNASCTRL)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_SETFNASCTRL, typeof(LFPSETFNASCTRL));
                iErrorCode = BaseAPIIsNull(pSetFnAsCtrl);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pSetFnAsCtrl(value);
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Reads whether the Fn key location is swapped into bLocation through the export's ref
        /// BOOL parameter.
        /// </summary>
        public static BaseUtilErrorCode GetFnKeyLocation(ref bool bLocation)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPGETFNKEYLOCATION pGetFnKeyLocation = (LFPGETFNKEYLOCATION)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_GETFNKEYLOCATION, typeof(LFPGETFNKEYLOCATION));
                iErrorCode = BaseAPIIsNull(pGetFnKeyLocation);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pGetFnKeyLocation(ref bLocation);
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Asks the export to swap or restore the Fn key location; bReboot comes back through its
        /// reference telling the caller whether a restart is needed for the change.
        /// </summary>
        public static BaseUtilErrorCode SetFnKeyLocation(bool bSwap, ref bool bReboot)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPSETFNKEYLOCATION pSetFnKeyLocation = (LFPSETFNKEYLOCATION)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_SETFNKEYLOCATION, typeof(LFPSETFNKEYLOCATION));
                iErrorCode = BaseAPIIsNull(pSetFnKeyLocation);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pSetFnKeyLocation(bSwap, ref bReboot);
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Switches the primary function of the function-key row according to bEnable; bReboot is
        /// filled by the export in the same way as in SetFnKeyLocation.
        /// </summary>
        public static BaseUtilErrorCode SelectPrimaryFunction(bool bEnable, ref bool bReboot)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPSELECTPRIMARYFUNCTION pSelectPF = (LFPSELECTPRIMARYFUNCTION)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_SELECTPRIMARYFUNCTION, typeof(LFPSELECTPRIMARYFUNCTION));
                iErrorCode = BaseAPIIsNull(pSelectPF);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pSelectPF(bEnable, ref bReboot);
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Turns sticky Fn on or off, following the same load, call and unload sequence as
        /// GetFunctionState.
        /// </summary>
        public static BaseUtilErrorCode EnableFnSticky(bool bEnable)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPENABLEFNSTICKKEY pEnableFnSticky = (LFPENABLEFNSTICKKEY)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_ENABLEFNSTICKKEY, typeof(LFPENABLEFNSTICKKEY));
                iErrorCode = BaseAPIIsNull(pEnableFnSticky);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pEnableFnSticky(bEnable);
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Locks or unlocks Fn lock according to bLock; only the export's bool result is reported
        /// back.
        /// </summary>
        public static BaseUtilErrorCode LockFnLock(bool bLock)
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPLOCKFNLOCK pLockFnLock = (LFPLOCKFNLOCK)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_LOCKFNLOCK, typeof(LFPLOCKFNLOCK));
                iErrorCode = BaseAPIIsNull(pLockFnLock);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pLockFnLock(bLock);
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }
        /// <summary>
        /// Invokes the export that takes no arguments. FreeHandle still runs afterwards, so the
        /// library is unloaded whenever the call returns to this wrapper.
        /// </summary>
        public static BaseUtilErrorCode RestartMachine()
        {
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPRESTARTMACHINE pRestartMachine = (LFPRESTARTMACHINE)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_RESTARTMACHINE, typeof(LFPRESTARTMACHINE));
                iErrorCode = BaseAPIIsNull(pRestartMachine);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                bool bAPIRet = pRestartMachine();
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        /// <summary>
        /// Export name and delegate used only by GetIsSupportQuickClean, which is declared beside
        /// them.
        /// </summary>
        const string BASEUTILAPI_GETISSUPPORT = @"IsSupportQuickClean";

        public delegate bool LFPGETISSUPPROT(ref bool bIsSupport);

        public static BaseUtilErrorCode GetIsSupportQuickClean(ref bool isSupport)
        {
            // Cleared before any work, so every early return and the exception path leave the
            // caller with false.
            isSupport = false;
            BaseUtilErrorCode iErrorCode = BaseUtilErrorCode.SUCCESS;
            string strPath = string.Empty;

            string funName = new System.Diagnostics.StackTrace().GetFrame(0).GetMethod().Name;

            try
            {
                LogUtil.Logger.Info("=================================== BaseUtillityInterface --" + funName + " Enter ===================================");

                iErrorCode = GetRainbowDllPath(out strPath);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                LFPGETISSUPPROT pIsSupport = (LFPGETISSUPPROT)GetBaseUtilityAPIAddress(strPath, BASEUTILAPI_GETISSUPPORT, typeof(LFPGETISSUPPROT));
                iErrorCode = BaseAPIIsNull(pIsSupport);
                if (iErrorCode != BaseUtilErrorCode.SUCCESS)
                {
                    return ReturnAndAddLog(iErrorCode, funName);
                }

                // Only a successful export call can set isSupport to true; FAILED together with
                // false means the export ran but reported an error.
                bool bAPIRet = pIsSupport(ref isSupport);
                iErrorCode = FreeHandle(bAPIRet, funName);
            }
            catch
            {
                iErrorCode = BaseUtilErrorCode.DLL_EXCEPTION;
            }
            return ReturnAndAddLog(iErrorCode, funName);
        }

        #endregion

        #region improve performance api
        /// <summary>
        /// Unloads the shared module if one is still held, for example after an early return or an
        /// exception in a wrapper. Because the handle is static, this affects every caller of this
        /// class.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (DLL_HANDLE != IntPtr.Zero)
                {
                    NativeMethods.FreeLibrary(DLL_HANDLE);
                    LogUtil.Logger.Info("Unloaded BaseUtility DLL");
                }

                // Reset inside the try, so if FreeLibrary throws, the handle keeps its value and a
                // later Dispose or FreeHandle tries to release it again.
                DLL_HANDLE = IntPtr.Zero;
            }
            catch (Exception)
            {
                LogUtil.Logger.Info("Exception Thrown : Unloaded BaseUtility DLL - {0}");
            }
        }
        #endregion
    }

    /// <summary>
    /// Lets a raw native window handle be passed wherever Windows Forms expects an IWin32Window,
    /// for example as the owner of a dialog. The handle is fixed at construction and is never
    /// validated or released.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }
}
