/*
 * Keeps two integer microphone effect values, the K2 and K7 entries, for a capture endpoint,
 * caches them under the add-in's registry path and sends them out through
 * DolbyHelper.SetForteMicSettings. One lazily created instance holds the endpoint string and both
 * cached values, so GetStatus and SetStatus share state between calls. SetStatus calls GetStatus
 * first. With enabled false, GetStatus refreshes the cache from the add-in registry values. With
 * enabled true, it refreshes the cache from the endpoint's FxProperties key under the local
 * machine hive and copies the values back to the add-in path. SetStatus then picks which pair to
 * send from the same flag.
 */
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using MultimediaAddin.ContractHandlers.Dolby.CoreDolby;
using MultimediaAddin.PayloadTypes;
using MultimediaAddin.PayloadTypes.Dolby;
using System;

namespace MultimediaAddin.ContractHandlers.Dolby.DolbyAudio
{
    class DolbyForteMicControl
    {
        /// <summary>
        /// Base of the capture endpoint keys; GetStatus appends the endpoint string and
        /// "\FxProperties" to it.
        /// </summary>
        private static string RegMicPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Capture\";
        /// <summary>
        /// These strings serve as value names read from FxProperties and as the prefix of the
        /// "name|value" strings that DolbyHelper.SetForteMicSettings builds.
        /// </summary>
        public static string K2_KEY = @"{2b24be42-a892-11dc-8314-0800200c9a66},2";
        public static string K7_KEY = @"{2b24be42-a892-11dc-8314-0800200c9a66},7";
        private string strEndpoint = "";
        /// <summary>
        /// The cached values start equal to the defaults that SetStatus sends when enabled is true;
        /// only non-negative registry reads replace them.
        /// </summary>
        private int nK2Value = 3;
        private int nK7Value = 8388864;
        /// <summary>
        /// Private, so instances come only through Instance; any exception while setting the
        /// endpoint is logged rather than thrown, and strEndpoint keeps its initial value.
        /// </summary>
        private DolbyForteMicControl()
        {
            try
            {
                var sb = new System.Text.StringBuilder(255);
                strEndpoint = sb.ToString();
                LogUtil.Logger.Info("Get endpoint " + strEndpoint);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Get endpoint Exception: " + e.Message);
            }
        }
        private static DolbyForteMicControl _instance = null;
        private static readonly object SynObject = new object();

        /// <summary>
        /// The lock makes sure only one instance is created even when several threads read this at
        /// once; every later call returns that same object.
        /// </summary>
        public static DolbyForteMicControl Instance
        {
            get
            {
                lock (SynObject)
                {
                    return _instance ?? (_instance = new DolbyForteMicControl());
                }
            }
        }
        /// <summary>
        /// Returns nothing and only refreshes nK2Value and nK7Value from one of two registry
        /// sources chosen by the flag. Negative reads are ignored in both branches, so a stored -1
        /// keeps the previous value. Any exception is logged and leaves whatever was already
        /// updated.
        /// </summary>
        public  void GetStatus(bool enabled)
        {
            try
            {
                if (!enabled)
                {
                    // The current cached value is passed as the fallback, so a missing entry
                    // leaves the cache unchanged.
                    int nTmpK2Value = CommonRequest.ReadRegDword(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "K2Value", nK2Value);
                    if (nTmpK2Value >= 0)
                    {
                        nK2Value = nTmpK2Value;
                    }
                    int nTmpK7Value = CommonRequest.ReadRegDword(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "K7Value", nK7Value);
                    if (nTmpK7Value >= 0)
                    {
                        nK7Value = nTmpK7Value;
                    }
                    LogUtil.Logger.Info("ForteMic: update Mode from Dolby Reg: k2: " +  nK2Value.ToString() + " k7: " + nK7Value.ToString());
                }
                else
                {
                    // The 64-bit view is requested explicitly so a 32-bit process still reaches
                    // the native endpoint keys.
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    {
                        if(null != baseKey)
                        {
                            string strSubkey = RegMicPath + strEndpoint + @"\FxProperties";
                            using (RegistryKey fxKey = baseKey.OpenSubKey(strSubkey))
                            {
                                if(null != fxKey)
                                {
                                    // The int cast throws if the stored value is not a DWORD; the
                                    // outer catch logs it and both cached values stay as they
                                    // were.
                                    int nTmpK2Value = (int)fxKey.GetValue(K2_KEY, nK2Value);
                                    int nTmpK7Value = (int)fxKey.GetValue(K7_KEY, nK7Value);
                                    fxKey.Close();
                                    // The numbers logged here are the cached values from before
                                    // this read.
                                    LogUtil.Logger.Info("ForteMic: Get mode from Forte Reg, K2: " + nK2Value.ToString() +", K7: " + nK7Value.ToString());
                                    if (nTmpK2Value >= 0)
                                    {
                                        // Each accepted value is written back to the add-in path,
                                        // so a later call with enabled false reads the same
                                        // numbers.
                                        nK2Value = nTmpK2Value;
                                        CommonRequest.WriteRegDword(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "K2Value", nK2Value);
                                    }
                                    if (nTmpK7Value >= 0)
                                    {
                                        nK7Value = nTmpK7Value;
                                        CommonRequest.WriteRegDword(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", "K7Value", nK7Value);
                                    }
                                }
                                else
                                {
                                    LogUtil.Logger.Info("ForteMic: can't open path");
                                }
                            }
                            baseKey.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Forte: GetStatus: " + e.Message);
            }
        }
        /// <summary>
        /// SetStatus refreshes the cache through GetStatus first. With enabled true it sends the
        /// fixed 3 and 8388864 whatever was read; with enabled false it sends the cached pair. For
        /// example, a stored K2Value of 5 with enabled false sends 5. The locals shadow the fields,
        /// which is why the cached values are reached through this. The boolean returned by
        /// SetForteMicSettings is not checked.
        /// </summary>
        public void SetStatus(bool enabled)
        {
            GetStatus(enabled);
            int nK2Value = 3;
            int nK7Value = 8388864;
            if (!enabled)
            {
                nK2Value = this.nK2Value;
                nK7Value = this.nK7Value;
            }
            LogUtil.Logger.Info($"Endpoint: {strEndpoint}, value2: {nK2Value}, value7: {nK7Value}");
            DolbyHelper.SetForteMicSettings(strEndpoint, nK2Value , nK7Value);
        }
    }
}
