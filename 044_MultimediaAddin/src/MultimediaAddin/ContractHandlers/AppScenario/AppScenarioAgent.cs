/*
 * Switches the Dolby audio mode to match the app in the foreground, using a cloud-supplied list
 * that maps desktop process names and packaged-app names to scene categories. A lazily built
 * singleton reads the feature switch and saved state from the registry, and starts listening when
 * the switch is "Open". StartListener and StopListener share one lock and the static isExist flag;
 * they register the native window-event and audio-session callbacks and later stop them. Each
 * window event picks a category, applies it through DolbyAPIControl and records whether an app
 * mode is active, so the next construction can put back previousMode.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;

using Evritra.Multimedia.Native.Dispatch;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Newtonsoft.Json;

using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using MultimediaAddin.ContractHandlers.Dolby.DolbyAudio;

namespace MultimediaAddin.ContractHandlers.AppScenario
{
    internal class AppScenarioAgent
    {
        /// <summary>
        /// Lazy&lt;T&gt; with a factory caches an exception from the constructor, so after a failed
        /// construction every GetInstance call logs and returns null.
        /// </summary>
        static Lazy<AppScenarioAgent> _instance = new Lazy<AppScenarioAgent>(() => new AppScenarioAgent());
        private WinEventCallbackDelegate winEventDelegate;
        private AudioSessionCallbackDelegate audioSessionDelegate;
        /// <summary>
        /// Set by StartListener and cleared by StopListener; StartListener returns early while it
        /// is set, WinEventReceived ignores events while it is clear, and GetAliveStatus reports
        /// it.
        /// </summary>
        private static bool isExist = false;
        /// <summary>
        /// Taken by both StartListener and StopListener, so the flag check, monitor start-up and
        /// teardown do not interleave.
        /// </summary>
        private static object updateLocker = new object();

        private const string AppScenarioRegPath = @"SOFTWARE\Evritra\VantageService\AddinData\MultimediaAddin\AppScenario";
        /// <summary>
        /// Read by GetRegValue only when the current switch value is empty; after copying the value
        /// over, GetRegValue deletes this key from HKEY_CURRENT_USER.
        /// </summary>
        private const string oldAppScenarioRegPath = @"SOFTWARE\Evritra\ImController\PluginData\EvritraAppScenarioPlugin\Status";
        /// <summary>
        /// Holds bool.ToString() output; GetRegValue treats only the exact text "True" as true.
        /// </summary>
        private const string regEntertainmentWorking = "isEntertainmentWorking";
        private const string regPreviousDolbyMode = "PreviousDolbyMode";
        private const string regEntertainment = "Audio";
        /// <summary>
        /// Mode applied when no listed app is in front; persisted as a DWORD under
        /// regPreviousDolbyMode and reloaded by GetRegValue.
        /// </summary>
        private static SceneCategory previousMode = SceneCategory.Music;
        /// <summary>
        /// Last category WinEventReceived applied, used only to decide when to send a telemetry
        /// event; it starts as Music, so the first event sends one unless its category is Music.
        /// </summary>
        private static SceneCategory preCategory = SceneCategory.Music;
        /// <summary>
        /// True while a listed app's category or the background-music fallback is applied instead
        /// of previousMode.
        /// </summary>
        private static bool bEntertainmentWorking = false;

        private AppScenarioList processList = new AppScenarioList();
        /// <summary>
        /// Set from the audio-session callback; WinEventReceived falls back to Music when it is
        /// true and no listed app matches.
        /// </summary>
        private bool bBackgroundMusic = false;
        private bool bInterrupt = false;

        /// <summary>
        /// Runs on the first GetInstance call. GetRegValue must come first because it loads
        /// bEntertainmentWorking and previousMode; a stored flag still True means the earlier run
        /// ended with an app mode applied, so previousMode is set again and the flag cleared before
        /// listening may start.
        /// </summary>
        private AppScenarioAgent()
        {
            if ((DolbyAPIControl.GetInstance() != null) && DolbyAPIControl.GetInstance().GetEntertainmentCap())
            {
                string entertainment = GetRegValue();

                if (bEntertainmentWorking)
                {
                    SetDolbyMode(previousMode);
                    bEntertainmentWorking = false;
                    CommonRequest.WriteRegString(AppScenarioRegPath, regEntertainmentWorking, bEntertainmentWorking.ToString());
                }

                // Exact, case-sensitive match; any other stored value leaves the listener off.
                if (entertainment == "Open")
                {
                    StartListener();
                }
            }
        }

        public static AppScenarioAgent GetInstance()
        {
            try
            {
                return _instance.Value;
            }
            catch
            {
                LogUtil.Logger.Error("AppScenarioAgent  GetInstance null");
                return null;
            }
        }
        #region external call
        /// <summary>
        /// Returns the stored switch, "NotSupport" when the Dolby API is missing or lacks the
        /// capability, or null when the singleton cannot be built. Passing false skips reloading
        /// the working flag and previousMode. An "Open" result also starts the listener, which
        /// returns at once if already running.
        /// </summary>
        internal static string GetEntertainmentStatus()
        {
            if ((DolbyAPIControl.GetInstance() != null) && DolbyAPIControl.GetInstance().GetEntertainmentCap())
            {
                string entertainment = AppScenarioAgent.GetInstance()?.GetRegValue(false);

                if (entertainment == "Open")
                {
                    AppScenarioAgent.GetInstance()?.StartListener();
                }

                return entertainment;
            }
            return "NotSupport";
        }

        /// <summary>
        /// Only "Open" and "Close" start or stop the listener, but any value is written to the
        /// registry, after the start or stop; nothing happens when the capability is missing.
        /// </summary>
        internal static void SetEntertainmentStatus(string value)
        {
            if ((DolbyAPIControl.GetInstance() != null) && DolbyAPIControl.GetInstance().GetEntertainmentCap())
            {
                if (value == "Open")
                {
                    AppScenarioAgent.GetInstance()?.StartListener();
                }
                else if (value == "Close")
                {
                    AppScenarioAgent.GetInstance()?.StopListener();
                }
                CommonRequest.WriteRegString(AppScenarioRegPath, regEntertainment, value);
            }
        }
        #endregion
        /// <summary>
        /// Returns at once while any of the three listed packages is installed. Otherwise type 0
        /// stores "Close" and stops with a keep-alive request, type 1 stops without the request and
        /// keeps the switch, and any other type stops with the request and keeps the switch.
        /// </summary>
        internal void RestoreStatus(int type)
        {
            if (InstallationChecker.IsPackageInstalled(InstallationChecker.VantageFamilyName)
                || InstallationChecker.IsPackageInstalled(InstallationChecker.VantageBetaFamilyName)
                || InstallationChecker.IsPackageInstalled(InstallationChecker.SettingsForEnterpriseFamiliyName))
            {
                return;
            }

            if (0 == type)
            {
                CommonRequest.WriteRegString(AppScenarioRegPath, regEntertainment, "Close");
            }
            StopListener(1 == type);
        }

        internal static bool GetAliveStatus()
        {
            return AppScenarioAgent.isExist;
        }

        /// <summary>
        /// isExist is set before AppMonitor runs, and AppMonitor logs its own failures, so a start
        /// whose monitor setup failed still counts as running until StopListener clears the flag.
        /// </summary>
        private void StartListener(int threadId = 0)
        {
            try
            {
                lock (updateLocker)
                {
                    if (isExist)
                    {
                        return;
                    }

                    isExist = true;

                    AppMonitor();

                    CommonRequest.RequestKeepAlive();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
        }

        private void StopListener(bool bexit=false)
        {
            try
            {
                lock (updateLocker)
                {
                    // Cleared first, so WinEventReceived returns early during the 500 ms wait,
                    // which holds the lock, and after it.
                    isExist = false;
                    System.Threading.Thread.Sleep(500);

                    // previousMode is restored only when an app mode was active, GetWorkingStatus
                    // is false and HSA is reported supported; the working flag is cleared either
                    // way.
                    if (bEntertainmentWorking && (DolbyAPIControl.GetInstance() != null) && !DolbyAPIControl.GetInstance().GetWorkingStatus()
                        && DolbyHSAControl.Instance.IsDolbyHSASupport())
                    {
                        SetDolbyMode(previousMode);
                    }

                    bEntertainmentWorking = false;
                    CommonRequest.WriteRegString(AppScenarioRegPath, regEntertainmentWorking, bEntertainmentWorking.ToString());
                    if(!bexit)
                        CommonRequest.RequestKeepAlive();

                    DependDll.StopWinEventMonitor();
                    DependDll.StopAudioSessionMonitor();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Returns the switch and, when init is true, reloads bEntertainmentWorking and
        /// previousMode. An empty current value is migrated from the legacy key, or set to "Close"
        /// if that is empty too, then written to the current path and the legacy key deleted; e.g.
        /// current empty and legacy "Open" returns "Open" and leaves "Open" stored. Exceptions are
        /// logged and the value read so far is returned.
        /// </summary>
        private string GetRegValue(bool init = true)
        {
            string entertainment = string.Empty;
            try
            {
                entertainment = CommonRequest.ReadRegString(AppScenarioRegPath, regEntertainment);
                if (entertainment == string.Empty)
                {
                    entertainment = CommonRequest.ReadRegString(oldAppScenarioRegPath, regEntertainment);
                    if (entertainment == string.Empty)
                    {
                        entertainment = "Close";
                    }
                    CommonRequest.WriteRegString(AppScenarioRegPath, regEntertainment, entertainment);
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(oldAppScenarioRegPath, false);
                }

                if (init)
                {
                    bEntertainmentWorking = CommonRequest.ReadRegString(AppScenarioRegPath, regEntertainmentWorking) == "True" ? true : false;
                    // When the Dolby path's isOptimizationWorking passes StrCompareTrue,
                    // previousMode comes from the name saved there, mapped through NameToNumber
                    // and persisted by UpdateUserMode; an unknown name throws, is logged and
                    // leaves previousMode unchanged.
                    if (DolbyHelper.StrCompareTrue(CommonRequest.ReadRegString(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "isOptimizationWorking"), "True"))
                    {
                        string mode = CommonRequest.ReadRegString(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "previousMode");
                        UpdateUserMode(Int32.Parse(DolbyRuntimeDefs.NameToNumber[mode]));
                    }
                    else
                    {
                        // A missing value reads as 0 and is cast straight to SceneCategory.
                        previousMode = (SceneCategory)CommonRequest.ReadRegDword(AppScenarioRegPath, regPreviousDolbyMode, 0);
                    }

                    LogUtil.Logger.Info(string.Format("previous mode: {0}, bworking: {1}", previousMode, bEntertainmentWorking));
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
            return entertainment;
        }

        /// <summary>
        /// The int is cast without a range check, so any number is stored and persisted.
        /// </summary>
        internal static void UpdateUserMode(int value)
        {
            try
            {
                AppScenarioAgent.previousMode = (SceneCategory)value;
                CommonRequest.WriteRegDword(AppScenarioRegPath, regPreviousDolbyMode, (int)AppScenarioAgent.previousMode);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// If NumberToName has no entry for previousMode, bworking is already set but mode keeps
        /// the caller's value.
        /// </summary>
        internal static void GetEntertainmentMode(ref bool bworking, ref string mode)
        {
            try
            {
                bworking = bEntertainmentWorking;
                mode = DolbyRuntimeDefs.NumberToName[(int)previousMode];
                LogUtil.Logger.Info(string.Format("current entertainment status: {0}, {1}", bworking, mode));
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
        }
        /// <summary>
        /// Loads the app list from the cloud setting "AppScenario". A null result leaves
        /// processList null, which WinEventReceived checks for. Because the delegates are created
        /// and registered last, any failure earlier leaves them unset and the monitors off.
        /// </summary>
        private void AppMonitor()
        {
            try
            {
                processList = JsonConvert.DeserializeObject<AppScenarioList>(AddinEnvironment.CloudSettings["AppScenario"]);
                string music = string.Empty;
                // Only the first Music category and its first Desktop entry feed the audio-session
                // monitor; without them it gets an empty string.
                var item = processList.ProcessInfo.Find(x => x.Category == SceneCategory.Music.ToString());
                if (item != null)
                {
                    var app = item.Process.Find(x => x.AppType == "Desktop");
                    if (app != null)
                    {
                        // Joined for the log and for the audio-session monitor; for example,
                        // names ["a","b"] give "a,b".
                        var names = app.Name.ToArray();
                        music = String.Join(",", names);
                    }
                }
                LogUtil.Logger.Info("Process list:" + processList.ProcessInfo.Count.ToString() + " Music List: " + music);

                CommonRequest.WriteRegDword(AppScenarioRegPath, regPreviousDolbyMode, (int)AppScenarioAgent.previousMode);
                winEventDelegate = new WinEventCallbackDelegate(WinEventReceived);
                audioSessionDelegate = new AudioSessionCallbackDelegate(audioSessionReceived);
                // The fields keep the delegates alive while native code holds them. Each monitor
                // starts on its own thread, so one that keeps its thread does not hold this call.
                DependDll.WinEventCallbackRegistry(winEventDelegate);
                DependDll.AudioSessionCallbackRegistry(audioSessionDelegate);
                new System.Threading.Thread(() => DependDll.RunWinEventMonitor(IntPtr.Zero, IntPtr.Zero, string.Empty, 0)) { IsBackground = true }.Start();
                new System.Threading.Thread(() => DependDll.RunAudioSessionMonitor(IntPtr.Zero, IntPtr.Zero, music)) { IsBackground = true }.Start();
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("AppMonitor:" + ex.Message);
            }
        }
        private void WinEventReceived(int pid, string processName, string packageName)
        {
            if (DolbyAPIControl.GetInstance() == null)
            {
                return;
            }

            if (DolbyAPIControl.GetInstance().GetWorkingStatus())
            {
                LogUtil.Logger.Info("VOIP or ECourse is working, Entertainment do nothing!");
                return;
            }

            if (!isExist)
            {
                LogUtil.Logger.Info("AppMonitor stopped, do nothing!");
                return;
            }

            try
            {
                LogUtil.Logger.Info("process name: " + processName + ", package name: " + packageName);
                if (processList != null)
                {
                    string destCategory = string.Empty;
                    foreach (var category in processList.ProcessInfo)
                    {
                        // Any process except ApplicationFrameHost.exe (exact, case-sensitive text)
                        // is matched by the part of its name before the first dot against Desktop
                        // names, ignoring case; e.g. "Player.exe" matches a listed "player".
                        // ApplicationFrameHost.exe has its packageName matched against Metro names
                        // instead.
                        if ("ApplicationFrameHost.exe" != processName)
                        {
                            foreach (var app in category.Process)
                            {
                                if ("Desktop" == app.AppType && app.Name.Contains(processName.Split('.')[0], StringComparer.OrdinalIgnoreCase))
                                {
                                    destCategory = category.Category;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            foreach (var app in category.Process)
                            {
                                if ("Metro" == app.AppType && app.Name.Contains(packageName, StringComparer.OrdinalIgnoreCase))
                                {
                                    destCategory = category.Category;
                                    break;
                                }
                            }
                        }

                        // Categories are checked in list order and the first match wins.
                        if (destCategory != string.Empty)
                            break;
                    }

                    LogUtil.Logger.Info(string.Format("current Category is {0}, is backgroundmusic: {1}", destCategory, bBackgroundMusic));

                    SceneCategory cat;
                    // A match applies its category and sets the flag; otherwise background music
                    // applies Music and sets it; otherwise previousMode is applied and the flag
                    // cleared. E.g. an unlisted app in front after an audio-session value of 2
                    // gives Music.
                    if (destCategory != string.Empty)
                    {
                        // Enum.Parse is case-sensitive; a name that is not a SceneCategory member
                        // throws, is logged, and leaves the mode, flag and registry unchanged.
                        cat = (SceneCategory)Enum.Parse(typeof(SceneCategory), destCategory);
                        bEntertainmentWorking = true;
                    }
                    else if (bBackgroundMusic)
                    {
                        cat = SceneCategory.Music;
                        bEntertainmentWorking = true;
                    }
                    else
                    {
                        cat = previousMode;
                        bEntertainmentWorking = false;
                    }

                    // Applied on every event, even when the category is unchanged; the result code
                    // is not checked.
                    SetDolbyMode(cat);

                    if (cat != preCategory)
                    {
                        EventLogger.GetInstance()?.Log("DolbyMode", "change", "app:multimedia");
                        preCategory = cat;
                    }

                    CommonRequest.WriteRegString(AppScenarioRegPath, regEntertainmentWorking, bEntertainmentWorking.ToString());
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Any positive value counts as background music; it takes effect only at the next window
        /// event, since no mode is applied here.
        /// </summary>
        private void audioSessionReceived(int value)
        {
            LogUtil.Logger.Info(string.Format("Receive audio session:{0}", value));
            bBackgroundMusic = value > 0 ? true : false;
        }

        /// <summary>
        /// Returns the API's result for the category's NumberToName entry, or -1 when the API is
        /// missing or anything throws, such as a category with no entry.
        /// </summary>
        private int SetDolbyMode(SceneCategory category)
        {
            try
            {
                if (DolbyAPIControl.GetInstance() == null)
                {
                    return -1;
                }

                return DolbyAPIControl.GetInstance().SetDolbyModeForEntertainment(DolbyRuntimeDefs.NumberToName[(int)category]);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// A null name from the API, an unknown name or a non-numeric entry throws and falls back
        /// to previousMode.
        /// </summary>
        private SceneCategory GetDolbyMode()
        {
            try
            {
                string mode = DolbyAPIControl.GetInstance()?.GetPreviousModeForEntertainment();
                return (SceneCategory)Int32.Parse(DolbyRuntimeDefs.NameToNumber[mode]);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
                return previousMode;
            }
        }
    }
}
