/*
 * Serves the add-in's microphone requests: it reports capabilities and current settings, applies
 * changes and raises change events. A single lazily created instance owns a RegListener. It reads
 * and writes that listener's CurrentMicSettings dictionary, volume, mute, DMStatus and change
 * flags. The constructor fills the dictionary through micCapability, so all mode reporting and
 * mode setting depend on it. Mode and effect values are read and written by passing "<interface>
 * get" or "<interface> set <value>" command strings to MainEntry.Entry. Volume and mute go through
 * the listener, automatic optimization through the current user's registry, and mic-mute
 * capability and the settings panel through the native library whose path GetMicMutePath stores in
 * DependDll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MultimediaAddin.ContractHandlers.Microphone;
using MultimediaAddin.PayloadTypes;
using MultimediaAddin.PayloadTypes.Microphone;
using Microsoft.Win32;
using Evritra.VantageService.Utilities;
using System.Runtime.InteropServices;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using CoreAudioApi;
namespace MultimediaAddin.ContractHandlers.Microphone
{
    /// <summary>
    /// Most public methods catch their own exceptions and return a response holding whatever
    /// entries were added before the failure.
    /// </summary>
    public class AudioAccess
    {
        /// <summary>
        /// Creates the instance on first access; every read takes SynObject, so concurrent first
        /// calls still build only one instance.
        /// </summary>
        public static AudioAccess Instannce
        {
            get
            {
                lock (SynObject)
                {
                    return _instance ?? (_instance = new AudioAccess());
                }
            }
        }
        /// <summary>
        /// Created once in the constructor; its CurrentMicSettings maps each mode key this machine
        /// offers to its last queried value, and its change flags drive MicrophoneSettingsChanged.
        /// </summary>
        private RegListener m_gListener;
        /// <summary>
        /// Mode name last derived or requested. "NotSupported", set by micCapability when no mode
        /// is found, makes MicrophoneSettings report 255 for every mode and stops SetMicrophone
        /// from changing modes.
        /// </summary>
        private string CurrentMicMode = "Normal";
        /// <summary>
        /// Set when Normal is among the offered modes. Normal has no query interface of its own, so
        /// when set, its state is inferred as 1 only when no other mode reads 1; when clear, Normal
        /// is reported as 255.
        /// </summary>
        private bool bNormalSupported = false;
        /// <summary>
        /// Per-user registry key whose VoIPEnabled value stores the
        /// Microphone-AutomaticAudioOptimization setting.
        /// </summary>
        string m_Folder = @"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby";
        string VoIPEnabled = "VoIPEnabled";

        private static AudioAccess _instance = null;
        private static readonly object SynObject = new object();
        /// <summary>
        /// Order matters: the mic-mute path is resolved first, and the listener is created and
        /// subscribed before micCapability, which writes into the listener's CurrentMicSettings.
        /// </summary>
        private AudioAccess()
        {
            GetMicMutePath();

            if (m_gListener == null)
            {
                m_gListener = new RegListener();
                m_gListener.micModeUpdateEvent += MicModeUpdateTrigger;
                micCapability();
            }
            // The false argument turns a missing subkey into a no-op instead of an exception.
            Registry.CurrentUser.DeleteSubKey("SOFTWARE/Evritra/ImController/PluginData/EvritraAudioPlugin", false);
        }

        ~AudioAccess()
        {
        }

        /// <summary>
        /// Handler for the listener's micModeUpdateEvent. It takes a full MicrophoneSettings
        /// snapshot, which also re-queries each mode and updates CurrentMicMode, then serializes it
        /// to JSON, logs it and publishes it as a custom event.
        /// </summary>
        private void MicModeUpdateTrigger()
        {
            LogUtil.Logger.Info("----------trigger mic update event-------");

            Event customEvent = new Event()
            {
                Name = "SystemManagement.Audio.MicmodeUpdateEvent"
            };
            MicrophoneUpdateEventArgs micUpdateEventArgs = new MicrophoneUpdateEventArgs
            {
                updateData = MicrophoneSettings()
            };
            customEvent.EventArgs = micUpdateEventArgs.ToJson();
            LogUtil.Logger.Info(customEvent.EventArgs);
            Evritra.VantageService.Utilities.EventHub.EventHelper.FireCustomEvent(customEvent);
        }

        /// <summary>
        /// Fills the shared DependDll.MicmutePath from the default value of a machine-wide service
        /// settings key, and only while the path is still empty, so later calls reuse it. A missing
        /// key leaves the path empty. A non-string value throws in the cast and is logged, also
        /// leaving it empty, and an unset value stores the empty default.
        /// </summary>
        private void GetMicMutePath()
        {
            if (string.IsNullOrEmpty(DependDll.MicmutePath))
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Services\\TPHKLOAD\\Settings"))
                {
                    if (key != null)
                    {
                        try
                        {
                            string tmpPath = (string)key.GetValue("", string.Empty);
                            if (tmpPath.Contains("rainbow.dll"))
                            {
                                // Every occurrence of rainbow.dll in the stored path is swapped
                                // for rainbow32.dll, and the rest of the path is kept unchanged.
                                tmpPath = tmpPath.Replace("rainbow.dll", "rainbow32.dll");
                            }
                            DependDll.MicmutePath = tmpPath;
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Logger.Info("GetMicMutePath:" + ex.Message);
                        }

                        key.Close();
                    }
                }
            }


        }
        /// <summary>
        /// Turns a get query into a capability flag: a return of 0 or 1 gives "True", and any other
        /// code, such as 255, gives "False".
        /// </summary>
        private string QueryCapabilityDispatch(string audioInterface)
        {
            int rt = MainEntry.Entry("audio", audioInterface + " get");
            if (rt != 0 && rt != 1)
            {
                return "False";
            }
            return "True";
        }

        /// <summary>
        /// Returns MainEntry.Entry's raw code for the get command. Several callers accept only 0 or
        /// 1 as a valid state; MicrophoneSettings passes other codes through as they are.
        /// </summary>
        private int QueryAudioDispatch(string audioInterface)
        {
            return MainEntry.Entry("audio", audioInterface + " get");
        }

        /// <summary>
        /// The returned code is what SetMicrophone reports as ErrorCode.
        /// </summary>
        private int SetAudioDispatch(string audioInterface, string value)
        {
            return MainEntry.Entry("audio", audioInterface + " set " + value);
        }


        /// <summary>
        /// Discovers which microphone modes exist and seeds a fresh CurrentMicSettings with them,
        /// discarding earlier contents. The ASCAP result is read as a set of bits; for 0 or 255
        /// each mode interface is queried on its own instead.
        /// </summary>
        private void micCapability()
        {
            m_gListener.CurrentMicSettings = new Dictionary<string, int>();

            int Win10Up = QueryAudioDispatch("ASCAP");

            int BILine = 1;
            int FFLine = 4;
            int NLine = 2;
            int VRLine = 8;

            // Fallback path: a mode counts as present only when its own query returns 0 or 1.
            // Normal is added as 0 only if at least one other mode is present, since Normal has no
            // interface to query.
            if (Win10Up == 0 || Win10Up == 255)
            {
                foreach (string microphone in MicrophoneConstants.MicrophoneToInterface_mode.Keys)
                {
                    int value = QueryAudioDispatch(MicrophoneConstants.MicrophoneToInterface_mode[microphone]);
                    if (value == 1 || value == 0)
                    {
                        m_gListener.CurrentMicSettings.Add(microphone, value);
                        LogUtil.Logger.Info("CurrentMicSettings add:" + microphone + " value:" + value.ToString());
                    }

                }
                if (m_gListener.CurrentMicSettings.Count == 0)
                {
                    CurrentMicMode = "NotSupported";
                }
                else
                {
                    m_gListener.CurrentMicSettings.Add("Microphone-Normal", 0);
                    bNormalSupported = true;
                }
                return;
            }

            // Bits are taken off by subtraction from the highest (8) down to the lowest (1). For
            // 6: 6-8 is negative, so VoiceRecognition is skipped; 6-4 leaves 2 and adds
            // FarfieldPickup; 2-2 leaves 0 and adds Normal; 0-1 is negative, so BeamForming is
            // skipped. Every mode starts at 0, and MicrophoneSettings later stores the queried
            // values.
            if (Win10Up - VRLine >= 0)
            {
                Win10Up = Win10Up - VRLine;
                m_gListener.CurrentMicSettings.Add("Microphone-VoiceRecognition", 0);
            }
            if (Win10Up - FFLine >= 0)
            {
                Win10Up = Win10Up - FFLine;
                m_gListener.CurrentMicSettings.Add("Microphone-FarfieldPickup", 0);
            }
            if (Win10Up - NLine >= 0)
            {
                Win10Up = Win10Up - NLine;
                m_gListener.CurrentMicSettings.Add("Microphone-Normal", 0);
                bNormalSupported = true;
            }
            if (Win10Up - BILine >= 0)
            {
                Win10Up = Win10Up - BILine;
                m_gListener.CurrentMicSettings.Add("Microphone-BeamForming", 0);
            }

            // An empty set, which any negative ASCAP code produces since every subtraction stays
            // negative, marks the device NotSupported.
            if (m_gListener.CurrentMicSettings.Count == 0)
            {
                CurrentMicMode = "NotSupported";
            }
            return;
        }

        /// <summary>
        /// Treats the device as supported if a default capture endpoint exists for the multimedia
        /// role. The display name comes from the default capture endpoint for the console role.
        /// Outputs are reset first, so on an exception it returns false with the outputs as they
        /// stood when the exception occurred.
        /// </summary>
        public bool GetMicrophoneSupportedInfo(ref bool isMicSupported, ref string strMicDeviceFriendlyName)
        {
            try
            {
                isMicSupported = false;
                strMicDeviceFriendlyName = "Unknown";
                MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
                MMDevice defaultDevice1 = enumerator.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eMultimedia);
                if (defaultDevice1 != null)
                {
                    isMicSupported = true;
                }
                MMDevice defaultDevice2 = enumerator.GetDefaultAudioEndpoint(EDataFlow.eCapture, ERole.eConsole);
                if (defaultDevice2 != null)
                    strMicDeviceFriendlyName = defaultDevice2.DeviceFriendlyName;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one capability list from MicrophoneConstants.CapabilityToInterface. An entry with
        /// an empty interface name is reported "False" without any query; the others go through
        /// QueryCapabilityDispatch. If an exception occurs, the list keeps the entries added so
        /// far.
        /// </summary>
        public CapabilityResponse GetCapability()
        {
            CapabilityResponse response = new CapabilityResponse();

            try
            {
                response.CapabilityList.Add(new CapabilityList());
                foreach (KeyValuePair<string, string> item in MicrophoneConstants.CapabilityToInterface)
                {
                    response.CapabilityList[0].Capability.Add(new Capability()
                    {
                        Key = item.Key,
                        Value = (item.Value.Length == 0 ? "False" : QueryCapabilityDispatch(item.Value))
                    });
                }
            }
            catch (Exception e)
            {
                string exceptionMessage = e.Message + Environment.NewLine + e.StackTrace;
            }

            return response;
        }
        /// <summary>
        /// Builds the full settings snapshot in a fixed key order: supported, permission, volume,
        /// mute, one entry per mode, Normal (only when modes are supported), keyboard noise
        /// suppression, voice effect, disable-effect status, CurrentMode, automatic optimization
        /// and device name. It also refreshes the listener's CurrentMicSettings and mDMStatus and
        /// the CurrentMicMode field. An exception stops the list at that point, and the partial
        /// response is still returned.
        /// </summary>
        public MicrophoneSettingsResponse MicrophoneSettings()
        {
            MicrophoneSettingsResponse response = new MicrophoneSettingsResponse();
            // 255 is the code reported for a mode that is absent from CurrentMicSettings.
            int value = 0xff;
            try
            {
                bool isMicSupported = false;
                string strMicDeviceFriendlyName = "Unknown";
                // The outputs are used as the call left them, even when it returns false.
                GetMicrophoneSupportedInfo(ref isMicSupported, ref strMicDeviceFriendlyName);


                response.SettingList.Add(new SettingList());
                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-Supported",
                    Value = isMicSupported.ToString()
                });
                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-Permission",
                    Value = MicrophonePermissionCheck.GetDetailedMicrophonePermission().ToString()
                });
                // The invariant culture keeps the volume text independent of the user's locale.
                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-Volume",
                    Value = m_gListener.mVolume.ToString(System.Globalization.CultureInfo.InvariantCulture)
                });
                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-Mute",
                    Value = m_gListener.mMuted.ToString()
                });
                if (CurrentMicMode == "NotSupported")
                {
                    // With no supported modes, every mode is reported as 255 and no Normal entry
                    // is added.
                    foreach (string microphoneInterface in MicrophoneConstants.MicrophoneToInterface_mode.Keys)
                    {
                        response.SettingList[0].Setting.Add(new Setting()
                        {
                            Key = microphoneInterface,
                            Value = "255"
                        });
                    }

                }
                else
                {

                    string tmp_Mode = "Normal";
                    // Only modes present in CurrentMicSettings are queried. Each result is stored
                    // back, and a reading of 1 makes that mode current, so if several read 1 the
                    // last one in iteration order wins. Absent modes are reported as 255.
                    foreach (string microphoneInterface in MicrophoneConstants.MicrophoneToInterface_mode.Keys)
                    {
                        if (m_gListener.CurrentMicSettings.Keys.Contains(microphoneInterface))
                        {
                            value = QueryAudioDispatch(MicrophoneConstants.MicrophoneToInterface_mode[microphoneInterface]);
                            m_gListener.CurrentMicSettings[microphoneInterface] = value;
                            if (value == 1)
                            {
                                tmp_Mode = MicrophoneConstants.MicrophoneToMode[microphoneInterface];
                            }
                        }
                        else
                        {
                            value = 0xff;
                        }
                       
                        response.SettingList[0].Setting.Add(new Setting()
                        {
                            Key = microphoneInterface,
                            Value = value.ToString()
                        });
                    }
                    //normal is compare deffrent mode.no interface for normal
                    response.SettingList[0].Setting.Add(new Setting()
                    {
                        Key = "Microphone-Normal",
                        Value = (bNormalSupported == true ? (tmp_Mode == "Normal" ? "1" : "0") : "255")
                    });
                    // Mirrors the reported Normal value into the listener: 1 when no queried mode
                    // read 1, otherwise 0.
                    if (bNormalSupported)
                    {
                        m_gListener.CurrentMicSettings["Microphone-Normal"] = (tmp_Mode == "Normal" == true ? 1 : 0);
                    }
                    // Storing the derived mode here means a settings read also resynchronizes the
                    // mode that SetMicrophone and UpdateMicSettings rely on.
                    CurrentMicMode = tmp_Mode;
                }
                // Both effect settings are queried whether or not modes are supported, and are
                // reported as raw codes.
                value = QueryAudioDispatch(MicrophoneConstants.MicrophoneToInterface_other["Microphone-KeyboardNoiseSuppression"]);
                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-KeyboardNoiseSuppression",
                    Value = value.ToString()
                });
                value = QueryAudioDispatch(MicrophoneConstants.MicrophoneToInterface_other["Microphone-VoiceEffect"]);
                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-VoiceEffect",
                    Value = value.ToString()
                });
                int tmpDM = 0xff;
                // Reads DMStatus through the 64-bit registry view, so the same key is seen
                // whatever the process bitness. A missing key or value leaves 255. The cast
                // expects a DWORD; any other type throws and ends the snapshot here.
                RegistryKey baseKeyLocalMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                using (RegistryKey subKey = baseKeyLocalMachine.OpenSubKey(@"SOFTWARE\Evritra\Audio\Integrated"))
                {
                    if (subKey != null)
                    {
                        tmpDM = (int)subKey.GetValue("DMStatus", 0xff);
                        subKey.Close();
                    }
                }
                baseKeyLocalMachine.Close();
                // Caching the status in the listener lets MicrophoneSettingsChanged report it
                // later without reading the registry.
                m_gListener.mDMStatus = tmpDM;
                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-DisableMicrophoneEffect",
                    Value = tmpDM.ToString()
                });


                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "CurrentMode",
                    Value = CurrentMicMode
                });

                // Automatic optimization is the per-user VoIPEnabled value, or 0 when absent;
                // SetMicrophone and AppPromotionSet write the same value.
                int content = 0;
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(m_Folder))
                {
                    if (subKey != null)
                    {
                        content = (int)subKey.GetValue(VoIPEnabled, 0);
                        subKey.Close();
                    }
                }
                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-AutomaticAudioOptimization",
                    Value = content.ToString()
                });

                response.SettingList[0].Setting.Add(new Setting()
                {
                    Key = "Microphone-DeviceFriendlyName",
                    Value = strMicDeviceFriendlyName
                });
            }
            catch (System.Exception e)
            {
                LogUtil.Logger.Info(e.Message);
            }

            return response;
        }

        /// <summary>
        /// Returns only the groups whose change flag the listener has raised, and clears each flag
        /// before reporting, so a change is delivered once. A SettingList entry with no settings
        /// means nothing changed.
        /// </summary>
        public MicrophoneSettingsResponse MicrophoneSettingsChanged()
        {
            MicrophoneSettingsResponse response = new MicrophoneSettingsResponse();
            try
            {
                response.SettingList.Add(new SettingList());
                // Volume and mute come from the listener's cached values and are not queried
                // again.
                if (m_gListener.bMuteVolumeChanged)
                {
                    m_gListener.bMuteVolumeChanged = false;
                    response.SettingList[0].Setting.Add(new Setting()
                    {
                        Key = "Microphone-Volume",
                        Value = m_gListener.mVolume.ToString(System.Globalization.CultureInfo.InvariantCulture)
                    });
                    response.SettingList[0].Setting.Add(new Setting()
                    {
                        Key = "Microphone-Mute",
                        Value = m_gListener.mMuted.ToString()
                    });
                }
                if (m_gListener.bDMChanged)
                {
                    m_gListener.bDMChanged = false;
                    response.SettingList[0].Setting.Add(new Setting()
                    {
                        Key = "Microphone-DisableMicrophoneEffect",
                        Value = (m_gListener.mDMStatus).ToString()
                    });
                }

                // Modes are re-queried as in MicrophoneSettings, but only CurrentMode is reported,
                // not each mode's value.
                if (m_gListener.bModeChanged)
                {
                    int value = 0xff;
                    m_gListener.bModeChanged = false;
                    string tmp_Mode = "Normal";
                    foreach (KeyValuePair<string, string> item in MicrophoneConstants.MicrophoneToInterface_mode)
                    {
                        if (m_gListener.CurrentMicSettings.Keys.Contains(item.Key))
                        {
                            value = QueryAudioDispatch(item.Value);
                            m_gListener.CurrentMicSettings[item.Key] = value;
                            if (value == 1)
                            {
                                tmp_Mode = MicrophoneConstants.MicrophoneToMode[item.Key];
                            }
                        }
                    }
                    //modify normal mode's state through other mode
                    if (bNormalSupported)
                    {
                        m_gListener.CurrentMicSettings["Microphone-Normal"] = (tmp_Mode == "Normal" == true ? 1 : 0);
                    }
                    CurrentMicMode = tmp_Mode;

                    response.SettingList[0].Setting.Add(new Setting()
                    {
                        Key = "CurrentMode",
                        Value = CurrentMicMode
                    });
                }

                // The effect values are re-queried at report time rather than taken from the
                // listener.
                if (m_gListener.bKNChanged)
                {
                    m_gListener.bKNChanged = false;
                    int value = QueryAudioDispatch(MicrophoneConstants.MicrophoneToInterface_other["Microphone-KeyboardNoiseSuppression"]);
                    response.SettingList[0].Setting.Add(new Setting()
                    {
                        Key = "Microphone-KeyboardNoiseSuppression",
                        Value = value.ToString()
                    });
                }

                if (m_gListener.bVEChanged)
                {
                    m_gListener.bVEChanged = false;
                    int value = QueryAudioDispatch(MicrophoneConstants.MicrophoneToInterface_other["Microphone-VoiceEffect"]);
                    response.SettingList[0].Setting.Add(new Setting()
                    {
                        Key = "Microphone-VoiceEffect",
                        Value = value.ToString()
                    });
                }
            }
            catch (System.Exception e)
            {
                LogUtil.Logger.Info(e.Message);
            }
            return response;
        }

        /// <summary>
        /// Rewrites CurrentMicSettings so the device that ModeToMicrophone maps CurrentMicMode to
        /// is 1 and every other key is 0; an unmapped mode makes all of them 0. The keys are copied
        /// to a list first because the values are overwritten inside the loop.
        /// </summary>
        private void UpdateMicSettings()
        {
            try
            {
                string currentModeDeviceName = (MicrophoneConstants.ModeToMicrophone.Keys.Contains(CurrentMicMode)
                                   ? MicrophoneConstants.ModeToMicrophone[CurrentMicMode]
                                   : string.Empty);

                foreach (string settingKey in m_gListener.CurrentMicSettings.Keys.ToList())
                {
                    if (settingKey == currentModeDeviceName)
                    {
                        m_gListener.CurrentMicSettings[settingKey] = 1;
                    }
                    else
                    {
                        m_gListener.CurrentMicSettings[settingKey] = 0;
                    }
                    LogUtil.Logger.Info("UpdateMicSettings:" + settingKey + " value:" + m_gListener.CurrentMicSettings[settingKey].ToString());
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info("UpdateMicSettings exception:" + ex.Message);
            }
        }
        /// <summary>
        /// Re-queries every key in CurrentMicSettings and stores each 0 or 1 result. CurrentMicMode
        /// becomes the mode of the last key reading 1, or Normal when none does, but only if every
        /// query returned 0 or 1. Any other code keeps the old mode while the valid results are
        /// still stored.
        /// </summary>
        private void CheckMicSettings()
        {
            try
            {
                bool check = true;
                string tmpMode = "Normal";
                foreach (string micDevice in m_gListener.CurrentMicSettings.Keys.ToList())
                {
                    int tmpValue = QueryAudioDispatch(MicrophoneConstants.MicrophoneToInterface_mode[micDevice]);
                    if (tmpValue == 0 || tmpValue == 1)
                    {
                        m_gListener.CurrentMicSettings[micDevice] = tmpValue;
                        if (tmpValue == 1)
                        {
                            tmpMode = MicrophoneConstants.MicrophoneToMode[micDevice];
                        }
                    }
                    else
                    {
                        check = false;
                    }
                }
                if (check)
                {
                    CurrentMicMode = tmpMode;
                }

                LogUtil.Logger.Info("CheckMicSettings:current mode:" + CurrentMicMode + "Check Result: " + check.ToString());

            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("CheckMicSettings Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Applies one kind of change per request. Settings are collected into a dictionary, so a
        /// repeated key throws and the response stays empty. The first key found, in the order
        /// volume, mute, automatic optimization, keyboard noise suppression, voice effect, decides
        /// the action; otherwise the request is treated as a mode change. ErrorCode holds the last
        /// SetAudioDispatch result, or 0 when none was called.
        /// </summary>
        public MicrophoneSettingsResponse SetMicrophone(MicrophoneSettingsRequest reqParam)
        {        
            MicrophoneSettingsResponse settingsRes = new MicrophoneSettingsResponse();
            int settingRetrun = 0;
            try
            {
                settingsRes.SettingList.Add(new SettingList());
                if (reqParam != null && reqParam.SettingList.Count > 0 && reqParam.SettingList[0].Setting.Count > 0)
                {
                    Dictionary<string, string> settingGet = new Dictionary<string, string>();
                    foreach (Setting setting in reqParam.SettingList[0].Setting)
                    {
                        settingGet.Add(setting.Key, setting.Value);
                    }
                    if (settingGet.Keys.Contains("Microphone-Volume"))
                    {
                        // A value that fails to parse throws here, and the response then has no
                        // ErrorCode entry.
                        m_gListener.SetDeviceVolume(int.Parse(settingGet["Microphone-Volume"]));
                    }
                    else if (settingGet.Keys.Contains("Microphone-Mute"))
                    {
                        m_gListener.SetDeviceMute(Convert.ToBoolean(settingGet["Microphone-Mute"]));
                    }
                    else if (settingGet.Keys.Contains("Microphone-AutomaticAudioOptimization"))
                    {
                        using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(m_Folder))
                        {
                            if (subKey != null)
                            {
                                subKey.SetValue(VoIPEnabled, int.Parse(settingGet["Microphone-AutomaticAudioOptimization"]));
                                subKey.Close();
                            }
                        }
                    }
                    else if (settingGet.Keys.Contains("Microphone-KeyboardNoiseSuppression"))
                    {
                        settingRetrun = SetAudioDispatch(MicrophoneConstants.MicrophoneToInterface_other["Microphone-KeyboardNoiseSuppression"], settingGet["Microphone-KeyboardNoiseSuppression"]);
                    }
                    else if (settingGet.Keys.Contains("Microphone-VoiceEffect"))
                    {
                        settingRetrun = SetAudioDispatch(MicrophoneConstants.MicrophoneToInterface_other["Microphone-VoiceEffect"], settingGet["Microphone-VoiceEffect"]);
                    }
                    else
                    {
                        //Not Supported, mode set not allowed
                        if (CurrentMicMode != "NotSupported")
                        {
                            // The mode writes and the CurrentMicSettings updates run under the
                            // listener's lock, so they do not interleave with other code holding
                            // that lock.
                            lock (m_gListener.locker)
                            {
                                // With a ModeFirst key, the mode name comes from the CurrentMode
                                // entry. That entry must be present, or the lookup throws and the
                                // response gets neither CurrentMode nor ErrorCode.
                                // CurrentMicSettings is updated before any driver call.
                                if (settingGet.Keys.Contains("ModeFirst"))
                                {
                                    CurrentMicMode = settingGet["CurrentMode"];
                                    UpdateMicSettings();

                                    if (MicrophoneConstants.ModeToMicrophone.Keys.Contains(CurrentMicMode))
                                    {
                                        //normal mode,but bf,ff is not 0
                                        if (CurrentMicMode == "Normal")
                                        {
                                            // Normal has no interface of its own, so it is set by
                                            // turning BeamForming and FarfieldPickup off;
                                            // ErrorCode keeps only the second call's result.
                                            settingRetrun = SetAudioDispatch(MicrophoneConstants.MicrophoneToInterface_mode["Microphone-BeamForming"], "0");
                                            settingRetrun = SetAudioDispatch(MicrophoneConstants.MicrophoneToInterface_mode["Microphone-FarfieldPickup"], "0");
                                        }
                                        else
                                        {
                                            //in OnlyMyVoice models,FarfieldPickup must set to 0
                                            if (CurrentMicMode == "OnlyMyVoice")
                                            {
                                                // OnlyMyVoice first turns FarfieldPickup off.
                                                settingRetrun = SetAudioDispatch(MicrophoneConstants.MicrophoneToInterface_mode["Microphone-FarfieldPickup"], "0");
                                            }
                                            // For every mode other than Normal, the device
                                            // ModeToMicrophone maps it to is set to 1.
                                            settingRetrun = SetAudioDispatch(MicrophoneConstants.MicrophoneToInterface_mode[MicrophoneConstants.ModeToMicrophone[CurrentMicMode]], "1");
                                        }
                                    }
                                }
                                else
                                {
                                    // Without ModeFirst, the mode is inferred from the device
                                    // keys: BeamForming 1 gives OnlyMyVoice and 0 gives Normal,
                                    // FarfieldPickup 1 gives MultipleVoices, and VoiceRecognition
                                    // 1 gives VoiceRecognition. Other values leave the mode
                                    // unchanged, and later keys overwrite earlier ones, so
                                    // BeamForming 0 seen before FarfieldPickup 1 ends as
                                    // MultipleVoices.
                                    foreach (string microphone in settingGet.Keys)
                                    {
                                        if (microphone == "Microphone-BeamForming")
                                        {
                                            if (settingGet[microphone] == "1")
                                            {
                                                CurrentMicMode = "OnlyMyVoice";
                                            }
                                            else
                                            {
                                                CurrentMicMode = "Normal";
                                            }
                                        }
                                        else if (microphone == "Microphone-FarfieldPickup")
                                        {
                                            if (settingGet[microphone] == "1")
                                            {
                                                CurrentMicMode = "MultipleVoices";
                                            }
                                        }
                                        else if (microphone == "Microphone-VoiceRecognition" && settingGet[microphone] == "1")
                                        {
                                            CurrentMicMode = "VoiceRecognition";
                                        }
                                    }
                                    UpdateMicSettings();


                                    // Every request key is then sent as it is. Each key must exist
                                    // in MicrophoneToInterface_mode; any other key throws, and the
                                    // response gets neither CurrentMode nor ErrorCode.
                                    foreach(string settingKey in settingGet.Keys)
                                    {
                                        settingRetrun =  SetAudioDispatch(MicrophoneConstants.MicrophoneToInterface_mode[settingKey], settingGet[settingKey]);

                                    }
                                }
                            }
                        }
                        // CurrentMode is reported for every mode request. For NotSupported nothing
                        // is written and ErrorCode stays 0.
                        settingsRes.SettingList[0].Setting.Add(new Setting()
                        {
                            Key = "CurrentMode",
                            Value = CurrentMicMode
                        });
                    }
                    settingsRes.SettingList[0].Setting.Add(new Setting()
                    {
                        Key = "ErrorCode",
                        Value = settingRetrun.ToString()
                    });
                }
            }
            catch (Exception ex)
            {
                string exceptionMessage = ex.Message + Environment.NewLine + ex.StackTrace;
            }

            return settingsRes;
        }

        /// <summary>
        /// Echoes every received setting back. For Microphone-AutomaticAudioOptimization it also
        /// writes the parsed integer to the per-user VoIPEnabled value. A non-integer value throws,
        /// leaving only the entries echoed before it.
        /// </summary>
        public MicrophoneSettingsResponse AppPromotionSet(MicrophoneSettingsRequest reqParam)
        {
            MicrophoneSettingsResponse settingsRes = new MicrophoneSettingsResponse();
            try
            {
                settingsRes.SettingList.Add(new SettingList());
                if ((reqParam != null) && (reqParam.SettingList.Count > 0) && (reqParam.SettingList[0].Setting.Count > 0))
                {
                    for (int i = 0; i < reqParam.SettingList[0].Setting.Count; i++)
                    {
                        string key = reqParam.SettingList[0].Setting[i].Key;
                        string value = reqParam.SettingList[0].Setting[i].Value;
                        if (key == "Microphone-AutomaticAudioOptimization")
                        {
                            RegistryKey optimizeKey = null;
                            optimizeKey = Registry.CurrentUser.CreateSubKey(m_Folder);
                            if (optimizeKey != null)
                            {
                                optimizeKey.SetValue(VoIPEnabled, int.Parse(value));
                                optimizeKey.Close();
                                LogUtil.Logger.Info("Receive AppPromotionSet AudioOptimization: " + value);
                            }
                        }
                        settingsRes.SettingList[0].Setting.Add(new Setting()
                        {
                            Key = key,
                            Value = value
                        });
                    }
                }
            }
            catch (System.Exception e)
            {
                LogUtil.Logger.Info("AppPromotionSet" + e.Message);
            }
            return settingsRes;
        }

        /// <summary>
        /// Reports a single Microphone-Mute capability, taken from the native mic-mute library.
        /// </summary>
        public CapabilityResponse GetMicMuteCapability()
        {
            CapabilityResponse response = new CapabilityResponse();

            try
            {
                response.CapabilityList.Add(new CapabilityList());
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "Microphone-Mute",
                    Value = QueryMicMuteCapabilityDispatch()
                });
            }
            catch (Exception e)
            {
                string exceptionMessage = e.Message + Environment.NewLine + e.StackTrace;
            }

            return response;
        }

        /// <summary>
        /// Loads the library at DependDll.MicmutePath, calls its GetFunctionCapability export and
        /// keeps only bit 0 of the value it fills: 0x3 gives 1 and "True", while 0x2 gives 0 and
        /// "False". A missing file, a failed load, a missing export (GetDelegateForFunctionPointer
        /// throws on a zero pointer) or any other exception gives "False". The export's own return
        /// value is not used.
        /// </summary>
        private string QueryMicMuteCapabilityDispatch()
        {
            IntPtr intPtrCapability = IntPtr.Zero;
            int CapabilityValue = 0x0;

            try
            {
                if (File.Exists(DependDll.MicmutePath))
                {
                    IntPtr module = DependDll.NativeMethods.LoadLibrary(DependDll.MicmutePath);

                    if (module == IntPtr.Zero)
                    {
                        // LoadLibrary is declared with SetLastError, so this reads the Win32 code
                        // of the failed load.
                        int errorcode = Marshal.GetLastWin32Error();
                        LogUtil.Logger.Info("GetLastWin32Error " + errorcode);
                    }
                    else
                    {
                        delGetFunctionCapability pGetCapability = (delGetFunctionCapability)Marshal.GetDelegateForFunctionPointer(DependDll.NativeMethods.GetProcAddress(module, "GetFunctionCapability"), typeof(delGetFunctionCapability));
                        pGetCapability(ref intPtrCapability);

                        CapabilityValue = (int)intPtrCapability;
                        CapabilityValue &= 0x1;

                        LogUtil.Logger.Info("mic capability:" + CapabilityValue);
                    }
                }
                else
                {
                    LogUtil.Logger.Info("File not exists");
                }
            }
            catch (Exception e1)
            {
                LogUtil.Logger.Info("QueryMicMuteCapabilityDispatch:" + e1.Message);
            }

            if (CapabilityValue == 0x0)
            {
                return "False";
            }
            else
            {
                return "True";
            }
        }
        /// <summary>
        /// Native export signature: it fills the capability through a pointer-sized reference
        /// parameter and returns a bool, which is marshaled by default as a 4-byte Win32 BOOL.
        /// </summary>
        public delegate bool delGetFunctionCapability(ref IntPtr capability);

        /// <summary>
        /// Loads the same library and calls its LaunchSettingPanel export with no owner window and
        /// index 0. The success entry holds the export's result, or False when the file is missing,
        /// the load fails or an exception occurs.
        /// </summary>
        public MicMuteSettingResponse LaunchSettingPanel()
        {
            MicMuteSettingResponse response = new MicMuteSettingResponse();

            response.SettingList.Add(new SettingList());
            bool bret = false;
            try
            {
                if (File.Exists(DependDll.MicmutePath))
                {
                    IntPtr module = DependDll.NativeMethods.LoadLibrary(DependDll.MicmutePath);
                    if (module == IntPtr.Zero)
                    {
                        int errorcode = Marshal.GetLastWin32Error();
                        LogUtil.Logger.Info("GetLastWin32Error " + errorcode);
                    }
                    else
                    {
                        delLaunchSettingPanel pLaunch = (delLaunchSettingPanel)Marshal.GetDelegateForFunctionPointer(DependDll.NativeMethods.GetProcAddress(module, "LaunchSettingPanel"), typeof(delLaunchSettingPanel));

                        bret = pLaunch(IntPtr.Zero, 0);
                        LogUtil.Logger.Info("LaunchSettingPanel:" + bret);
                    }
                }
                else
                {
                    LogUtil.Logger.Info("File not exists");
                }
            }
            catch (Exception e1)
            {
                LogUtil.Logger.Info("QueryMicMuteCapabilityDispatch:" + e1.Message);
            }
            response.SettingList[0].Setting.Add(new Setting()
            {
                Key = "success",
                Value = bret.ToString()
            });
            return response;
        }

        /// <summary>
        /// Native export signature: an owner window handle and an unsigned index, returning a bool.
        /// </summary>
        public delegate bool delLaunchSettingPanel(IntPtr hWnd, uint index);

        /// <summary>
        /// Publishes the same full MicrophoneSettings snapshot as MicModeUpdateTrigger, under a
        /// different event name and without logging it. It has no catch, so a serialization or
        /// publishing failure reaches the caller.
        /// </summary>
        public void FireCustomEvent()
        {
            Event customEvent = new Event()
            {
                Name = "Evritra.DeviceSettings.MicrophoneUpdateEvent"
            };
            MicrophoneUpdateEventArgs micUpdateEventArgs = new MicrophoneUpdateEventArgs
            {
                updateData = MicrophoneSettings()
            };
            customEvent.EventArgs = micUpdateEventArgs.ToJson();
            Evritra.VantageService.Utilities.EventHub.EventHelper.FireCustomEvent(customEvent);
        }
    }
}
