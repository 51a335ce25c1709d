/*
 * Reads a JSON settings request and writes each well-formed entry as an integer value under a
 * Windows audio capture endpoint's FxProperties key, in the 64-bit view of HKLM. Each setting's
 * Key names the capture endpoint, and its Value carries a "name|number" pair. A null request or a
 * missing endpoint key stops the method early with false, and any values already written stay in
 * place.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Microsoft.Win32;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security.AccessControl;
using DeviceSettingsSystemAddin.PayloadTypes.DolbyAudio;

namespace DeviceSettingsSystemAddin.ContractHandlers.RegHandler
{
    public class DolbyAudioAgent
    {
        [ExcludeFromCodeCoverage]
        public static bool SetForteMic(string payload)
        {
            bool result = false;
            var request = Serialization<DolbySettingsRequest>.FromJson(payload);
            if (request == null)
            {
                return result;
            }

            using (var regHKLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                if (regHKLM == null)
                {
                    Logger.Error("open local machine key error.");
                    return result;
                }

                for (int i = 0; i < request.SettingList.Count; i++)
                {
                    for (int j = 0; j < request.SettingList[i].Setting.Count; j++)
                    {
                        // Splitting "name|1" gives two parts; a value with no pipe, or with two or
                        // more pipes, is skipped silently.
                        var keys = request.SettingList[i].Setting[j].Value.Split('|');
                        if (keys.Length == 2)
                        {
                            var captureId   = request.SettingList[i].Setting[j].Key;
                            var enhancement = keys[0];
                            var switchVal   = keys[1];
                            var path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Capture\" + captureId + @"\FxProperties";

                            // The key is opened writable with SetValue rights only; a null result
                            // means this endpoint path does not exist.
                            using (var regFxProperties = regHKLM.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue))
                            {
                                if (regFxProperties == null)
                                {
                                    Logger.Error(path);
                                    regHKLM.Close();
                                    return result;
                                }
                                Logger.Info("SetForteMic endpoint: " + captureId + " key: " + enhancement + " value: " + switchVal);
                                // Convert.ToInt32 stores a DWORD, and a non-numeric switchVal
                                // throws FormatException, which reaches the caller.
                                regFxProperties.SetValue(enhancement, Convert.ToInt32(switchVal));
                                regFxProperties.Close();
                            }
                        }
                    }
                }
                regHKLM.Close();
                // This line is reached after every entry is handled, so the result is true even if
                // every entry was skipped for bad format.
                result = true;
            }
            
            return result;
        }
    }
}
