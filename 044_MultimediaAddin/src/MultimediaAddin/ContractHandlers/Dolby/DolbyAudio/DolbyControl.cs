/*
 * Answers the add-in's Dolby audio requests: it reports capabilities, reads the current profile
 * and on/off state, and applies enable or profile changes. Most queries and sets go through
 * DolbyEntry.Entry with an "audio" command of the form "<interface> get" or "<interface> set
 * <value>", where the interface names come from AudioProfileCapabilityList lookups. Devices with
 * no queryable power interface (the PCEE3S Realtek/Conexant path) are switched through
 * DolbyCoreHelper mode calls instead. Their state is cached under the HKCU DolbyCache key as
 * IsEnableDolby (the last request) and IsDolbyPowerOn (the last observed state). Some of that work
 * runs on background threads, so a Get can answer from the cache before the device has caught up.
 */
using System;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using Microsoft.Win32;
using MultimediaAddin.PayloadTypes;
using MultimediaAddin.PayloadTypes.Dolby;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using System.Threading;

namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
    /// <summary>
    /// Lazily created singleton with no per-request fields apart from the registry path, so calls
    /// coordinate only through the HKCU cache values.
    /// </summary>
    internal class DolbyControl
    {
        private static DolbyControl _instance = null;
        private static readonly object SynObject = new object();
        /// <summary>
        /// Relative path under HKEY_CURRENT_USER (64-bit view) where IsEnableDolby and
        /// IsDolbyPowerOn are cached; EnableDolby, IsDolbyPoweredOn, GetAudioProfileState and
        /// SetAudioProfileState read or write it.
        /// </summary>
        private string REG_DOLBY_CACHE = @"Software\Evritra\VantageService\AddinData\EvritraMultimediaPlugins\DolbyCache";
        public static DolbyControl Instance
        {
            get
            {
                lock (SynObject)
                {
                    // Creation happens inside the lock, so concurrent first calls still produce
                    // one instance.
                    return _instance ?? (_instance = new DolbyControl());
                }
            }
        }

        private DolbyControl()
        {
        }

        /// <summary>
        /// Query audio calling Dolby native API
        /// </summary>
        private string QueryCapabilityDispatch(string audioInterface)
        {
            // A return of 0 or 1 means the interface answered with an off or on state, so both
            // count as supported; any other code, e.g. 255, is reported as not supported.
            int ret = DolbyEntry.Entry("audio", audioInterface + " get");
            return DolbyHelper.BoolStr(ret == 0 || ret == 1);
        }

        /// <summary>
        /// Query audio calling Dolby native API
        /// </summary>
        private int QueryAudioDispatch(string audioInterface)
        {
            return DolbyEntry.Entry("audio", audioInterface + " get");
        }

        /// <summary>
        /// Set audio calling Dolby native API
        /// </summary>
        private int SetAudioDispatch(string audioInterface, string value)
        {
            return DolbyEntry.Entry("audio", audioInterface + " set " + value);
        }

        /// <summary>
        /// Is Dolby DAX supported
        /// </summary>
        private bool IsDolbyDAXSupported()
        {
            bool bSupport = false;
            // The native answer decides when it is 0 or 1; only other return codes fall through to
            // the registry probe for a registered class ID.
            int ret = QueryAudioDispatch("dps");
            if (ret == 1)
            {
                bSupport = true;
            }
            else if (ret == 0)
            {
                bSupport = false;
            }
            else if (RegistryAccess.IsKeyExists(RegistryHive.ClassesRoot, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default, @"CLSID\{6A28A945-790C-4B68-B0F4-34EEB1626EE3}"))
            {
                // in DAX3 we set enable default value as 0, we donnot check the 'enable' in here, since this is a temporary method to judge if dax3 supported
                // Lite version does not support DAX3, so we still use registry to read
                bSupport = true;
            }

            return bSupport;
        }

        /// <summary>
        /// Is Dolby supported
        /// </summary>
        private bool IsDolbySupported()
        {
            bool bSupport = false;
            // Only an exact return of 1 from the "db" query counts; 0 and error codes both give
            // false.
            if (QueryAudioDispatch("db") == 1)
            {
                bSupport = true;
            }
            return bSupport;
        }

        /// <summary>
        /// Is PCEE3S Realtek supported
        /// </summary>
        private bool IsPCEE3SRealtekSupported()
        {
            bool isSupported = false;
            // On a 64-bit OS the 64-bit registry view is used, so the class ID is found even when
            // this process runs as 32-bit.
            if (RegistryAccess.IsKeyExists(RegistryHive.ClassesRoot, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default, @"CLSID\{E0760680-E3E3-41A6-A5BE-275F5C21BDD9}"))
            {
                isSupported = true;
            }

            return isSupported;
        }

        /// <summary>
        /// Is PCEE3S Conexant supported
        /// </summary>
        private bool IsPCEE3SConexantSupported()
        {
            bool isSupported = false;
            // Same probe as the Realtek check, against a different class ID.
            if (RegistryAccess.IsKeyExists(RegistryHive.ClassesRoot, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Default, @"CLSID\{81C1B3D1-BAE2-43FB-987D-D7C7DF1F1739}"))
            {
                isSupported = true;
            }

            return isSupported;
        }
        /// <summary>
        /// Is Dolby available
        /// </summary>
        private bool IsDolbyPowerSupported2()
        {
            // Support here means the power interface answers a query at all, not that Dolby is on;
            // a missing "IsDolbyPower" mapping throws and is reported as unsupported.
            bool bSupport = false;

            try
            {
                string strSetting = AudioProfileCapabilityList.CapabilityToInterface["IsDolbyPower"];
                if (DolbyHelper.StrCompareEqual(QueryCapabilityDispatch(strSetting), "True"))
                {
                    bSupport = true;
                }
            }
            catch (Exception)
            {
            }

            return bSupport;
        }

        /// <summary>
        /// Is Dolby enabled.
        /// </summary>
        private bool IsDolbyPoweredOn2()
        {
            bool bPoweredOn = false;
            try
            {

                string strSetting = AudioProfileCapabilityList.CapabilityToInterface["IsDolbyPower"];
                // Unlike IsDolbyPowerSupported2, only a return of exactly 1 means on; 0, an error
                // code or a failed lookup all mean off.
                if (QueryAudioDispatch(strSetting) == 1)
                {
                    bPoweredOn = true;
                }
            }
            catch (Exception)
            {
            }

            return bPoweredOn;
        }

        /// <summary>
        /// Is Dolby enabled.
        /// Judge by checking whether current mode is Off
        /// </summary>
        private bool IsDolbyPoweredOn()
        {
            // Defaults to on: without a 64-bit OS or a Realtek/Conexant device the result is true,
            // and only the device mode read below can turn it off.
            bool bPoweredOn = true;
            bool bIsRealtek = false;
            bool bIsConexant = false;

            {

                if (Environment.Is64BitOperatingSystem)
                {
                    // The null-conditional call leaves both flags false when no helper instance
                    // exists.
                    DolbyCoreHelper.Instance?.IsRealtekAndConexantSupported64(ref bIsRealtek, ref bIsConexant);
                }
            }

            if (bIsRealtek || bIsConexant)
            {
                // Realtek takes precedence if both are reported; Realtek counts as off when its
                // mode is 0, Conexant when its apartment-mode call returns 1.
                if (bIsRealtek)
                {
                    if (Environment.Is64BitOperatingSystem && DolbyCoreHelper.Instance.GetPcee3sCurrentMode64() == 0)
                    {
                        bPoweredOn = false;
                    }
                }
                else if (bIsConexant)
                {
                    if (Environment.Is64BitOperatingSystem && DolbyCoreHelper.Instance.GetPcee3sCurrentModeApartment64() == 1)
                    {
                        bPoweredOn = false;
                    }
                }
            }

            // The observed state is written to the cache as a DWord on every call, including from
            // the background refresh thread, so GetAudioProfileState can answer from it without
            // calling the device.
            RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).CreateSubKey(REG_DOLBY_CACHE);
            if (subKey != null)
            {
                subKey.SetValue("IsDolbyPowerOn", bPoweredOn, RegistryValueKind.DWord);
                subKey.Close();
            }

            return bPoweredOn;
        }

        /// <summary> Enable/Disable Dolby
        /// </summary>
        private int EnableDolby2(bool state)
        {
            // 255 is returned when the interface lookup throws; otherwise the native set result is
            // passed through unchanged.
            int iRet = 255;
            try
            {

                string strSetting = AudioProfileCapabilityList.CapabilityToInterface["IsDolbyPower"];

                // Sends "<interface> set 1" to enable or "<interface> set 0" to disable.
                iRet = SetAudioDispatch(strSetting, state ? "1" : "0");
            }
            catch (Exception)
            {
            }

            return iRet;
        }

        /// <summary> Enable/Disable Dolby
        /// </summary>
        private int EnableDolby(bool state)
        {
            // 255 stays the result when the device is neither Realtek nor Conexant, the OS is not
            // 64-bit, or the request is dropped below.
            int ret = 255;

            bool isRealtek = false;
            bool isConexant = false;
            int mode = DolbyRuntimeDefs.Pcee3sProfileNumber["Cinema"];

            {
                if (Environment.Is64BitOperatingSystem)
                {
                    DolbyCoreHelper.Instance?.IsRealtekAndConexantSupported64(ref isRealtek, ref isConexant);
                }
            }


            // SetAudioProfileState writes IsEnableDolby before starting this method on a thread,
            // so a cached value that no longer matches state means a newer request has already
            // been recorded, and this one is dropped instead of overriding it. Example: enable
            // followed quickly by disable leaves IsEnableDolby false, so the enable thread returns
            // 255 without touching the device.
            RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).CreateSubKey(REG_DOLBY_CACHE);
            if (subKey != null)
            {
                object value = subKey.GetValue("IsEnableDolby");
                if (value != null && Convert.ToBoolean(value) != state)
                {
                    return ret;
                }
            }

            if (isRealtek || isConexant)
            {
                if (isRealtek)
                {
                    // Realtek switches between the Cinema and Off profile numbers.
                    mode = state ? DolbyRuntimeDefs.Pcee3sProfileNumber["Cinema"] : DolbyRuntimeDefs.Pcee3sProfileNumber["Off"];
                    if (Environment.Is64BitOperatingSystem)
                    {
                        // In 64 bit OS, realtel x64
                        ret = DolbyCoreHelper.Instance.SetPcee3sCurrentMode64(mode);
                    }
                }
                else if (isConexant)
                {
                    // Disabling a Conexant device selects the Normal (Conexant) profile rather
                    // than Off.
                    mode = state ? DolbyRuntimeDefs.Pcee3sProfileNumber["Cinema"] : DolbyRuntimeDefs.Pcee3sProfileNumber["Normal (Conexant)"];
                    if (Environment.Is64BitOperatingSystem)
                    {
                        // In 64 bit OS, conexant Apartment
                        ret = DolbyCoreHelper.Instance.SetPcee3sCurrentModeApartment64(mode);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds a single CapabilityList; if any step throws, the error is logged and the
        /// capabilities added so far are still returned.
        /// </summary>
        public Response GetCapability(string request, Action<Response> reportProgress)
        {
            CapabilityResponse get_capability_response = new CapabilityResponse();
            try
            {
                get_capability_response.CapabilityList.Add(new CapabilityList());

                bool isDAXSupported = IsDolbyDAXSupported();
                // The first access to DolbyHSAControl.Instance constructs that singleton, which
                // initializes the HSA client and starts its threads; GetSKU returns false unless
                // that initialization succeeded.
                bool isDynamicSupported = DolbyHSAControl.Instance.GetSKU();
                LogUtil.Logger.Info($"Old: Support DAX2: {isDAXSupported}, DynamicSupported: {isDynamicSupported}");

                bool isRealtek = false;
                bool isConexant = false;

                {
                    isRealtek = IsPCEE3SRealtekSupported();
                    isConexant = IsPCEE3SConexantSupported();
                }
                LogUtil.Logger.Info("Old:realtek PCEE: " + isRealtek.ToString() + " conexant PCEE: " + isConexant.ToString());

                get_capability_response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyDAX", Value = DolbyHelper.BoolStr(isDAXSupported) });

                bool isDolby = false;

                // IsDolbyPower reflects whether the power interface can be queried; when it is
                // false, enable and disable requests take the PCEE3S path instead.
                isDolby = IsDolbyPowerSupported2();
                LogUtil.Logger.Info("Old: use exe to enable/disable dolby: " + isDolby.ToString());
                get_capability_response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyPower", Value = DolbyHelper.BoolStr(isDolby) });
                get_capability_response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyRealtek", Value = DolbyHelper.BoolStr(isRealtek) });
                get_capability_response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyConexant", Value = DolbyHelper.BoolStr(isConexant) });

                bool isDolbySupported = false;
                isDolbySupported = IsDolbySupported();
                // Both keys report the same "db" support result.
                get_capability_response.CapabilityList[0].Capability.Add(new Capability { Key = "AudioProfileFeatureSupported", Value = DolbyHelper.BoolStr(isDolbySupported) });
                get_capability_response.CapabilityList[0].Capability.Add(new Capability { Key = "IsDolbyAudioProfile", Value = DolbyHelper.BoolStr(isDolbySupported) });


                get_capability_response.CapabilityList[0].Capability.Add(new Capability { Key = "IsMaxwaveAudioProfile", Value = "False" });

                // Dynamic is listed first only when DAX support and the SKU check are both true;
                // otherwise the other five profiles are offered.
                get_capability_response.CapabilityList[0].Capability.Add(new Capability { Key = "AudioProfilesSupported", Value = isDAXSupported && isDynamicSupported ? "Dynamic,Music,Movie,Games,Voip,Personalize" : "Music,Movie,Games,Voip,Personalize" });
            }
            catch (Exception e)
            {
                var error = e.Message + Environment.NewLine + e.StackTrace;
                LogUtil.Logger.Info("GetCapability: " + error);
            }

            return DolbyHelper.GenerateResponse(get_capability_response.ToJson());
        }

        /// <summary>
        /// Get Dolby profile, and enablement.
        /// </summary>
        private Response GetAudioProfileState(string payload, Action<Response> reportProgress)
        {
            // Reports IsAudioProfileEnabled and CurrentAudioProfile; without "db" support they
            // stay "NoCapability" and "255".
            DolbySettingsResponse get_dolby_profile_response = new DolbySettingsResponse();

            try
            {
                get_dolby_profile_response.SettingList.Add(new SettingList());

                _ = AudioProfileCapabilityList.CapabilityToInterface["IsDolbyAudioProfile"];
                int iRet = 255;
                string strState = iRet.ToString();    //off
                string strValue = "NoCapability";
                {
                    if (IsDolbySupported()) //db capability
                    {
                        if (IsDolbyPowerSupported2())
                        {
                            if (!IsDolbyPoweredOn2())
                            {
                                // Off is reported as the friendly name mapped to "DS1;0", with
                                // IsAudioProfileEnabled "False".
                                strState = "DS1;0";

                                strState = DolbyRuntimeDefs.ProfileFriendlyName[strState];
                                strValue = "False";
                            }
                            else
                            {
                                string strSetting = AudioProfileCapabilityList.ProfileToInterface["CurrentAudioProfile"];
                                iRet = QueryAudioDispatch(strSetting);
                                // The native profile number becomes a lookup key, e.g. a return of
                                // 3 gives "EQSPKR;3"; a key missing from ProfileFriendlyName
                                // throws into the outer handler, which leaves the settings empty.
                                strState = "EQSPKR;" + iRet.ToString();
                                strState = DolbyRuntimeDefs.ProfileFriendlyName[strState];
                                strValue = "True";
                            }
                        }
                        else //for PCEE3S device
                        {
                            // Missing cache values mean "enabled by the user" but "power unknown,
                            // treated as off", so a fresh install goes to the live check below.
                            bool isEnableDolby = true;
                            bool isDolbyPoweredOn = false;
                            RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).CreateSubKey(REG_DOLBY_CACHE);
                            if (subKey != null)
                            {
                                var value1 = subKey.GetValue("IsDolbyPowerOn");
                                var value2 = subKey.GetValue("IsEnableDolby");
                                subKey.Close();
                                isEnableDolby = value2 != null ? Convert.ToBoolean(value2) : true;
                                isDolbyPoweredOn = value1 != null ? Convert.ToBoolean(value1) : false;
                            }

                            // The cached user request takes precedence over the observed power
                            // state.
                            if (!isEnableDolby)
                            {
                                strState = "DS1;0";

                                strState = DolbyRuntimeDefs.ProfileFriendlyName[strState];
                                strValue = "False";
                            }
                            else if(isDolbyPoweredOn)
                            {
                                string strSetting = AudioProfileCapabilityList.ProfileToInterface["CurrentAudioProfile"];
                                iRet = QueryAudioDispatch(strSetting);
                                strState = "EQSPKR;" + iRet.ToString();
                                strState = DolbyRuntimeDefs.ProfileFriendlyName[strState];
                                strValue = "True";

                                // Answers from the cached on state right away and refreshes
                                // IsDolbyPowerOn in the background, so a change made elsewhere
                                // shows up on a later call.
                                Thread checkPowerThread = new Thread(new ThreadStart(() =>
                                {
                                    IsDolbyPoweredOn();
                                }));
                                checkPowerThread.Start();
                            }
                            else if(!IsDolbyPoweredOn())
                            {
                                // Reached when the cache says off; the live check also rewrites
                                // the cache, so if the device is now on the next call takes the
                                // faster cached branch.
                                strState = "DS1;0";

                                strState = DolbyRuntimeDefs.ProfileFriendlyName[strState];
                                strValue = "False";
                            }
                            else
                            {
                                string strSetting = AudioProfileCapabilityList.ProfileToInterface["CurrentAudioProfile"];
                                iRet = QueryAudioDispatch(strSetting);
                                strState = "EQSPKR;" + iRet.ToString();
                                strState = DolbyRuntimeDefs.ProfileFriendlyName[strState];
                                strValue = "True";
                            }
                        }
                    }
                }

                get_dolby_profile_response.SettingList[0].Setting.Add(new Setting { Key = "IsAudioProfileEnabled", Value = strValue });
                get_dolby_profile_response.SettingList[0].Setting.Add(new Setting { Key = "CurrentAudioProfile", Value = strState });
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("GetDolbyProfileState: " + e.Message);
            }

            return DolbyHelper.GenerateResponse(get_dolby_profile_response.ToJson());
        }

        /// <summary>
        /// Public entry point that forwards to GetAudioProfileState.
        /// </summary>
        public Response GetAudioProfileStateSelect(string payload, Action<Response> reportProgress)
        {
            return GetAudioProfileState(payload, reportProgress);
        }

        /// <summary>
        /// Set Dolby profile.
        /// </summary>
        private Response SetAudioProfileState(string payload, Action<Response> reportProgress)
        {
            // Applies each setting in order, then reports ErrorCode, IsAudioProfileEnabled and
            // CurrentAudioProfile; a payload that fails to parse or holds no settings yields a
            // response with no settings.
            DolbySettingsResponse set_dolby_profile_response = new DolbySettingsResponse();
            int iRet = 255;
            string strState = "";
            string strErrorCode = "";

            if (strErrorCode == "")
            {
                try
                {
                    DolbySettingsRequest set_dolby_profile = Evritra.VantageService.Utilities.SerializeUtil.Serialization<DolbySettingsRequest>.FromJson(payload);
                    set_dolby_profile_response.SettingList.Add(new SettingList());

                    if (set_dolby_profile != null && set_dolby_profile.SettingList.Count > 0 && set_dolby_profile.SettingList[0].Setting.Count > 0)
                    {
                        for (int setCnt = 0; setCnt < set_dolby_profile.SettingList[0].Setting.Count; setCnt++)
                        {
                            string key = set_dolby_profile.SettingList[0].Setting[setCnt].Key;
                            string value = set_dolby_profile.SettingList[0].Setting[setCnt].Value;

                            // Each setting has its own catch, so a bad value or unknown profile
                            // name skips that setting while the loop and the final report still
                            // run.
                            try
                            {
                                if (DolbyHelper.StrCompareEqual(key, "IsAudioProfileEnabled"))
                                {
                                    if (IsDolbyPowerSupported2())
                                    {
                                        // Only this branch and the profile set update iRet, so
                                        // ErrorCode carries the result of the last such setting,
                                        // or 255 if none ran.
                                        iRet = EnableDolby2(Convert.ToBoolean(value));
                                    }
                                    else
                                    {
                                        // For PCEE3S devices the request is recorded first and
                                        // applied on a background thread, so the immediate
                                        // response reflects the cached request rather than a
                                        // confirmed device change.
                                        RegistryKey subKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).CreateSubKey(REG_DOLBY_CACHE);
                                        if (subKey != null)
                                        {
                                            subKey.SetValue("IsEnableDolby", Convert.ToBoolean(value), RegistryValueKind.DWord);
                                            subKey.Close();
                                        }
                                        //try to change action, so not always report success
                                        Thread changeActionThead = new Thread(new ThreadStart(() =>
                                        {
                                            EnableDolby(Convert.ToBoolean(value));
                                        }));
                                        changeActionThead.Start();
                                    }
                                }
                                else if (DolbyHelper.StrCompareEqual(key, "CurrentAudioProfile"))
                                {

                                    // The profile name is mapped to its native number string and
                                    // sent as "<interface> set <number>"; an unknown name throws
                                    // and skips this setting.
                                    iRet = SetAudioDispatch(AudioProfileCapabilityList.ProfileToInterface[key], DolbyRuntimeDefs.ProfileNameToProfileNumber[value]);
                                }
                                else if (DolbyHelper.StrCompareEqual(key, "LaunchUWP"))
                                {
                                    // Returns at once with only ErrorCode, so later settings are
                                    // not applied and the state report below is skipped.
                                    iRet = AutoOptimization.LaunchUWP(int.Parse(value));
                                    set_dolby_profile_response.SettingList[0].Setting.Add(new Setting { Key = "ErrorCode", Value = iRet.ToString() });
                                    return DolbyHelper.GenerateResponse(set_dolby_profile_response.ToJson());
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        // IsAudioProfileEnabled echoes the live power state on the capability
                        // path, or the cached request on the PCEE3S path.
                        if (IsDolbyPowerSupported2())
                        {
                            strErrorCode = DolbyHelper.BoolStr(IsDolbyPoweredOn2());
                        }
                        else
                        {
                            RegistryKey powerKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64).CreateSubKey(REG_DOLBY_CACHE);
                            if (powerKey != null)
                            {
                                // Defaults to 1 (enabled) when no request has been cached;
                                // otherwise it reads back the DWord written by the enable branch.
                                var onoff = (int)powerKey.GetValue("IsEnableDolby", 1);
                                strErrorCode = DolbyHelper.BoolStr(onoff == 1 ? true : false);
                                powerKey.Close();
                            }
                        }
                        // The profile is re-read from the device after the changes, using the same
                        // "EQSPKR;" friendly-name mapping as GetAudioProfileState.
                        int curProfile = QueryAudioDispatch(AudioProfileCapabilityList.ProfileToInterface["CurrentAudioProfile"]);
                        strState = "EQSPKR;" + curProfile.ToString();
                        strState = DolbyRuntimeDefs.ProfileFriendlyName[strState];
                        set_dolby_profile_response.SettingList[0].Setting.Add(new Setting { Key = "ErrorCode", Value = iRet.ToString() });
                        set_dolby_profile_response.SettingList[0].Setting.Add(new Setting { Key = "IsAudioProfileEnabled", Value = strErrorCode });
                        set_dolby_profile_response.SettingList[0].Setting.Add(new Setting { Key = "CurrentAudioProfile", Value = strState });
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Info("SetDolbyProfileState: " + e.Message);
                }
            }

            return DolbyHelper.GenerateResponse(set_dolby_profile_response.ToJson());
        }

        /// <summary>
        /// Public entry point that forwards to SetAudioProfileState.
        /// </summary>
        public Response SetAudioProfileStateSelect(string payload, Action<Response> reportProgress)
        {
            return SetAudioProfileState(payload, reportProgress);
        }

    }
}
