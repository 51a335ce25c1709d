/*
 * Handles camera requests sent as JSON key/value dictionaries: each public method parses the first
 * list of items, reads or changes state through CameraDS or the native blur calls in BGBlurDll,
 * and serializes a response dictionary or capability list. A single lazily created instance holds
 * state shared by every call: the front and rear camera names, a BIOS-derived flag passed to every
 * privacy call, and the cached blur profile in curData. The constructor fills all three before any
 * handler runs, and later handlers read or refresh them. Most handlers catch and log exceptions,
 * returning a partial response or an error code instead.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using MultimediaAddin.PayloadTypes.Camera;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Windows.Media.Capture.Frames;
using MultimediaAddin.PayloadTypes;

namespace MultimediaAddin.ContractHandlers.Camera
{
    public class CameraAccess
    {
        /// <summary>
        /// Set by ForException when the BIOS version matches a listed prefix. It is passed into
        /// every CameraDS privacy call and forces the FrontCamera, RearCamera and CameraProperties
        /// capabilities to "false".
        /// </summary>
        private bool bVersionDisabled = false;
        /// <summary>
        /// These camera names are read in the constructor and read again by GetCameraCapabilities;
        /// the string "NULL" stands for no camera. If CameraDS.Instance is null they become null.
        /// </summary>
        private string FrontCameraName = "";
        private string RearCameraName = "";
        /// <summary>
        /// Cached blur profile. GetBGBlur fills only its data field, while responses read cap, ctrl
        /// and mode, and SetCameraBGBlur changes ctrl or mode on a local tempData before sending
        /// that local's data.
        /// </summary>
        BGBlurDll.BgData curData;

        private static CameraAccess _instance = null;
        private static readonly object SynObject = new object();
        /// <summary>
        /// If the initial blur read returns a nonzero status, curData keeps its default value, so
        /// its cap is zero and SetCameraBGBlur treats blur as unsupported until GetCameraBGBlur
        /// reads a profile.
        /// </summary>
        private CameraAccess()
        {
            ForException();
            FrontCameraName = CameraDS.Instance?.GetFrontInternalCameraName();
            RearCameraName = CameraDS.Instance?.GetRearInternalCameraName();

            int tempData = 0;
            if (GetBGBlur(ref tempData) == 0)
            {
                curData.data = tempData;
            }
        }

        /// <summary>
        /// The lock ensures concurrent first calls build only one instance; every later call still
        /// takes the lock before returning the cached one.
        /// </summary>
        public static CameraAccess Instannce
        {
            get
            {
                lock (SynObject)
                {
                    return _instance ?? (_instance = new CameraAccess());
                }
            }
        }

        /// <summary>
        /// Sets bVersionDisabled when the BIOSVersion registry value starts with "N1OET", "N1L" or
        /// any prefix in BIOSExceptionFlaw, e.g. "3TCN12WW" matches "3TCN". A missing key or any
        /// registry error leaves the flag false.
        /// </summary>
        private void ForException()
        {
            string[] BIOSExceptionFlaw = { "DFCN", "3TCN", "3SCN" };
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
                {
                    if (key != null)
                    {
                        Object obj = key.GetValue("BIOSVersion");
                        // A missing value becomes the empty string, which matches no prefix.
                        string version = obj == null ? "" : obj.ToString();
                        if (version.StartsWith("N1OET") || Regex.IsMatch(version, @"^N1L.*"))
                        {
                            bVersionDisabled = true;
                        }
                        else if (!string.IsNullOrEmpty(BIOSExceptionFlaw.ToList().Find((string o) => { return version.StartsWith(o); })))
                        {
                            bVersionDisabled = true;
                        }
                        key.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads only the first item: its key must be "Location" (case-sensitive) and its value
        /// "all" or a location name. Each reported value is StateOnOff of the CameraDS return code,
        /// or StateOnOff[-2] whenever the reported permission is not Allowed. Any other key, or a
        /// location that maps to neither front nor rear, yields no privacy entries. A lookup or
        /// parse that throws is logged and whatever was built so far is returned.
        /// </summary>
        public string GetCameraPrivacy(string request)
        {
            Logger.Log(LogUtil.Logger.Level.Info, "Enter Camera Privacy function:");
            MmDictionary result = new MmDictionary();
            int iret = 255;
            try
            {
                string strKey = null;
                string strValue = null;
                CameraRuntimeDefs.PrivacyPermissionType eSystemPermission = CameraRuntimeDefs.PrivacyPermissionType.Allowed;

                // A request that yields no dictionary makes the next line throw, which the catch
                // logs, returning an empty result.
                MmDictionary input = JsonConvert.DeserializeObject<MmDictionary>(request);

                // With no items, strKey stays null, String.Compare(null, "Location") is nonzero,
                // and the response has no entries.
                if (input.keyValueList.Count() > 0 && input.keyValueList[0].item.Count() > 0)
                {
                    strKey = input.keyValueList[0].item[0].key;
                    strValue = input.keyValueList[0].item[0].value;
                }

                if (String.Compare(strKey, "Location") == 0)
                {
                    if (String.Compare(strValue, "all") == 0)
                    {
                        result.keyValueList.Add(new MmDictionaryKeyValueList());
                        // For "all" the front camera comes first, then the rear, so the response
                        // always lists both in that order.
                        iret = CameraDS.Instance.GetCameraPrivacy(FrontCameraName, bVersionDisabled, ref eSystemPermission);
                        result.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem()
                        {
                            key = CameraRuntimeDefs.LocationStr[CameraLocation.Front],
                            value = eSystemPermission == CameraRuntimeDefs.PrivacyPermissionType.Allowed ? CameraRuntimeDefs.StateOnOff[iret] : CameraRuntimeDefs.StateOnOff[-2],
                        });
                        iret = CameraDS.Instance.GetCameraPrivacy(RearCameraName, bVersionDisabled, ref eSystemPermission);
                        result.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem()
                        {
                            key = CameraRuntimeDefs.LocationStr[CameraLocation.Rear],
                            value = eSystemPermission == CameraRuntimeDefs.PrivacyPermissionType.Allowed ? CameraRuntimeDefs.StateOnOff[iret] : CameraRuntimeDefs.StateOnOff[-2],
                        });
                    }
                    else
                    {
                        // The list entry is added before the lookup, so an unmatched location
                        // still returns one empty list.
                        result.keyValueList.Add(new MmDictionaryKeyValueList());
                        if (CameraRuntimeDefs.Location[strValue] == CameraLocation.Front)
                        {
                            iret = CameraDS.Instance.GetCameraPrivacy(FrontCameraName, bVersionDisabled, ref eSystemPermission);
                            result.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem()
                            {
                                key = CameraRuntimeDefs.LocationStr[CameraLocation.Front],
                                value = eSystemPermission == CameraRuntimeDefs.PrivacyPermissionType.Allowed ? CameraRuntimeDefs.StateOnOff[iret] : CameraRuntimeDefs.StateOnOff[-2],
                            });
                        }
                        else if (CameraRuntimeDefs.Location[strValue] == CameraLocation.Rear)
                        {
                            iret = CameraDS.Instance.GetCameraPrivacy(RearCameraName, bVersionDisabled, ref eSystemPermission);
                            result.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem()
                            {
                                key = CameraRuntimeDefs.LocationStr[CameraLocation.Rear],
                                value = eSystemPermission == CameraRuntimeDefs.PrivacyPermissionType.Allowed ? CameraRuntimeDefs.StateOnOff[iret] : CameraRuntimeDefs.StateOnOff[-2],
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogUtil.Logger.Level.Error, "GetPrivacy: " + e.Message);
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// Each item is a location name and a state. For each front or rear camera it sets privacy,
        /// then reads it back, adding two items: location with the raw set return code, and
        /// location + "Status" with the StateOnOff text. Example: "Front"/"1" with set returning 0
        /// gives Front:"0" and FrontStatus:StateOnOff of the read-back code. If any step throws for
        /// an item, one item of location with the current iret (255 if the set never returned) is
        /// added and the loop goes on.
        /// </summary>
        public string SetCameraPrivacy(string request)
        {
            List<MmDictionaryKeyValueListItem> responseItems = new List<MmDictionaryKeyValueListItem>();
            MmDictionary result = new MmDictionary();

            try
            {
                MmDictionary input = SerializeUtil.Serialization<MmDictionary>.FromJson(request);

                if (input.keyValueList.Count() > 0 && input.keyValueList[0].item.Count() > 0)
                {
                    for (int i = 0; i < input.keyValueList[0].item.Count(); i++)
                    {
                        string location = input.keyValueList[0].item[i].key;
                        string state = input.keyValueList[0].item[i].value;
                        int iret = 255;

                        try
                        {
                            // "NULL" marks no target; a location that is neither front nor rear,
                            // or a camera whose stored name is itself "NULL", is skipped and adds
                            // no response item.
                            string strCameraDeviceInstanceId = "NULL";
                            if (CameraRuntimeDefs.Location[location] == CameraLocation.Front)
                            {
                                strCameraDeviceInstanceId = FrontCameraName;
                            }
                            else if (CameraRuntimeDefs.Location[location] == CameraLocation.Rear)
                            {
                                strCameraDeviceInstanceId = RearCameraName;
                            }
                            if (strCameraDeviceInstanceId != "NULL")
                            {
                                // State01 converts the requested state text into the value
                                // CameraDS expects.
                                iret = CameraDS.Instance.SetCameraPrivacy(strCameraDeviceInstanceId, CameraRuntimeDefs.State01[state], bVersionDisabled);
                                MmDictionaryKeyValueListItem responseItem = new MmDictionaryKeyValueListItem()
                                {
                                    key = location,
                                    value = iret.ToString()
                                };
                                responseItems.Add(responseItem);

                                // Permission is reset to Allowed before the read-back so the
                                // Status item reflects only this call.
                                CameraRuntimeDefs.PrivacyPermissionType eSystemPermission = CameraRuntimeDefs.PrivacyPermissionType.Allowed;
                                iret = CameraDS.Instance.GetCameraPrivacy(strCameraDeviceInstanceId, bVersionDisabled, ref eSystemPermission);
                                responseItem = new MmDictionaryKeyValueListItem()
                                {
                                    key = location + "Status",
                                    value = eSystemPermission == CameraRuntimeDefs.PrivacyPermissionType.Allowed ? CameraRuntimeDefs.StateOnOff[iret] : CameraRuntimeDefs.StateOnOff[-2],
                                };
                                responseItems.Add(responseItem);
                            }
                        }
                        catch (Exception)
                        {
                            MmDictionaryKeyValueListItem responseItem = new MmDictionaryKeyValueListItem()
                            {
                                key = location,
                                value = iret.ToString()
                            };
                            responseItems.Add(responseItem);
                        }
                    }

                    // Items are copied into a fresh result only when present; otherwise
                    // keyValueList stays empty.
                    if (responseItems.Count > 0)
                    {
                        result.keyValueList.Add(new MmDictionaryKeyValueList());
                        foreach (MmDictionaryKeyValueListItem item in responseItems)
                        {
                            result.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem() { key = item.key, value = item.value });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogUtil.Logger.Level.Error, "SetPrivacy: " + e.Message);
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// With key "IsDebug" the value "0" to "4" overwrites cap, ctrl and mode in curData with a
        /// fixed preset without touching the device, e.g. "3" gives supported, enabled and mode 1;
        /// other values leave curData unchanged. Any other request, including an empty or
        /// unparsable one, reads the profile from the device. The response always reports cap, ctrl
        /// and mode from curData plus ErrorCode, which is 0 on the debug path.
        /// </summary>
        public string GetCameraBGBlur(string request)
        {
            MmDictionary output = new MmDictionary();
            int iret = 0;
            int data = 0;
            try
            {
                string strKey = string.Empty;
                string strValue = string.Empty;

                // A parse failure is only logged; strKey stays empty, so the call falls through to
                // the device read.
                try
                {
                    if (!string.IsNullOrEmpty(request))
                    {
                        MmDictionary input = SerializeUtil.Serialization<MmDictionary>.FromJson(request);
                        if (input.keyValueList.Count() > 0 && input.keyValueList[0].item.Count() > 0)
                        {
                            strKey = input.keyValueList[0].item[0].key;
                            strValue = input.keyValueList[0].item[0].value;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(LogUtil.Logger.Level.Error, "GetCameraBGBlur error, " + e.Message);
                }

                if (String.Compare(strKey, "IsDebug") == 0)
                {
                    switch (strValue)
                    {
                        case "0":
                            curData.cap = 0;
                            curData.ctrl = 0;
                            curData.mode = 0;
                            curData.reserved = 0;
                            break;

                        case "1":
                            curData.cap = 1;
                            curData.ctrl = 0;
                            curData.mode = 0;
                            curData.reserved = 0;
                            break;

                        case "2":
                            curData.cap = 1;
                            curData.ctrl = 1;
                            curData.mode = 0;
                            curData.reserved = 0;
                            break;

                        case "3":
                            curData.cap = 1;
                            curData.ctrl = 1;
                            curData.mode = 1;
                            curData.reserved = 0;
                            break;
                        case "4":
                            curData.cap = 1;
                            curData.ctrl = 1;
                            curData.mode = 2;
                            curData.reserved = 0;
                            break;
                    }
                }
                else
                {
                    // On a nonzero status curData keeps its previous profile, but ErrorCode still
                    // reports that status.
                    iret = GetBGBlur(ref data);
                    if (iret == 0)
                    {
                        curData.data = data;
                    }
                }

                output.keyValueList.Add(new MmDictionaryKeyValueList());
                output.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem() { key = "CameraBGBlurSupported", value = curData.cap.ToString() });
                output.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem() { key = "CameraBGBlurEnabled", value = curData.ctrl.ToString() });
                output.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem() { key = "CameraBGBlurMode", value = curData.mode.ToString() });
                output.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem() { key = "ErrorCode", value = iret.ToString() });
            }
            catch (Exception e)
            {
                Logger.Log(LogUtil.Logger.Level.Error, e.Message);
                output.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem() { key = "ErrorCode", value = "255" });
            }
            return JsonConvert.SerializeObject(output);
        }

        /// <summary>
        /// Does nothing while curData.cap is zero, returning ErrorCode -1. CameraBGBlurEnabled only
        /// stages ctrl; CameraBGBlurMode stages mode and writes at once with key 1; after the loop
        /// a changed ctrl is written with key 0. curData fields change only when the write returns
        /// 0, and ErrorCode is the last write's result, or -1 if none ran. Example: cached ctrl 0,
        /// mode 0 and items Enabled=1, Mode=2 send key 1 with ctrl 1 and mode 2, then key 0 because
        /// ctrl differs.
        /// </summary>
        public string SetCameraBGBlur(string request)
        {
            MmDictionary result = new MmDictionary();
            result.keyValueList.Add(new MmDictionaryKeyValueList());
            int iret = -1;
            try
            {
                if (curData.cap == 0)
                {
                    Logger.Log(LogUtil.Logger.Level.Info, "SetCameraBGBlur: Do not support BGBlur!!");
                }
                else
                {
                    MmDictionary input = SerializeUtil.Serialization<MmDictionary>.FromJson(request);

                    if (input.keyValueList.Count() > 0 && input.keyValueList[0].item.Count() > 0)
                    {
                        try
                        {
                            // tempData starts from curData so fields not named in the request keep
                            // their cached values.
                            BGBlurDll.BgData tempData = curData;
                            for (int i = 0; i < input.keyValueList[0].item.Count(); i++)
                            {
                                string settingKey = input.keyValueList[0].item[i].key;
                                string settingValue = input.keyValueList[0].item[i].value;

                                if (string.Compare(settingKey, "CameraBGBlurEnabled") == 0)
                                {
                                    // uint.Parse throws on text that is not a non-negative number;
                                    // the catch below logs it, and writes already made stay in
                                    // curData.
                                    tempData.ctrl = uint.Parse(settingValue);
                                }
                                if (string.Compare(settingKey, "CameraBGBlurMode") == 0)
                                {
                                    tempData.mode = uint.Parse(settingValue);
                                    // The mode write carries whatever ctrl is staged so far, so an
                                    // Enabled item placed earlier in the list is sent here too.
                                    iret = SetBGBlur(1, tempData.data);
                                    if (iret == 0)
                                    {
                                        curData.mode = tempData.mode;
                                    }
                                }
                            }

                            // ctrl is compared after the loop, so repeated Enabled items write at
                            // most once, with the last value.
                            if (tempData.ctrl != curData.ctrl)
                            {
                                iret = SetBGBlur(0, tempData.data);
                                if (iret == 0)
                                {
                                    curData.ctrl = tempData.ctrl;
                                }
                            }
                        }
                        catch (Exception ef)
                        {
                            Logger.Log(LogUtil.Logger.Level.Error, "SetBGBlur1:" + ef.Message);
                        }
                    }
                }
                result.keyValueList[0].item.Add(new MmDictionaryKeyValueListItem { key = "ErrorCode", value = iret.ToString() });
            }
            catch (Exception e)
            {
                Logger.Log(LogUtil.Logger.Level.Error, "SetBGBlur2: " + e.Message);
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>
        /// Reads the camera names again, updating the fields later privacy calls use. A camera is
        /// reported "true" only when its name is not "NULL" and the BIOS flag is clear. Privacy is
        /// checked on the front camera only: CameraPrivacy is "true" for return code 0 or 1 with
        /// Allowed permission, "false" for other codes, and "NoPermission" otherwise. Location,
        /// brightness, contrast and exposure are always "false". If a step throws, the list built
        /// so far is returned.
        /// </summary>
        public string GetCameraCapabilities(string request)
        {
            Logger.Log(LogUtil.Logger.Level.Info, "Enter Capability function:");
            CapabilityResponse response = new CapabilityResponse();
            try
            {
                response.CapabilityList.Add(new CapabilityList());
                FrontCameraName = CameraDS.Instance?.GetFrontInternalCameraName();
                RearCameraName = CameraDS.Instance?.GetRearInternalCameraName();
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "FrontCamera",
                    Value = (FrontCameraName == "NULL" || bVersionDisabled == true) ? "false" : "true"
                });
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "RearCamera",
                    Value = (RearCameraName == "NULL" || bVersionDisabled == true) ? "false" : "true"
                });
                CameraRuntimeDefs.PrivacyPermissionType eSystemPermission = CameraRuntimeDefs.PrivacyPermissionType.Allowed;
                Int32 iret = CameraDS.Instance.GetCameraPrivacy(FrontCameraName, bVersionDisabled, ref eSystemPermission);
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "CameraPrivacy",
                    Value = eSystemPermission == CameraRuntimeDefs.PrivacyPermissionType.Allowed ? (iret == 0 || iret == 1 ? "true" : "false") : "NoPermission"
                });
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "PrivacyPermission",
                    Value = eSystemPermission.ToString()
                });
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "PrivacyState",
                    Value = CameraRuntimeDefs.StateOnOff[iret].ToString()
                });
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "CameraLocation",
                    Value = "false"
                });
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "CameraBrightness",
                    Value = "false"
                });
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "CameraContrast",
                    Value = "false"
                });
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "CameraExposure",
                    Value = "false"
                });
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "CameraProperties",
                    Value = bVersionDisabled == true ? "false" : "true"
                });
            }
            catch (Exception e)
            {
                Logger.Log(LogUtil.Logger.Level.Error, "GetCapability: " + e.Message);
            }
            return JsonConvert.SerializeObject(response);
        }
        /// <summary>
        /// Returns only the permission name; if CameraDS throws, the response holds one empty
        /// capability list.
        /// </summary>
        public string GetCameraPermission(string request)
        {
            Logger.Log(LogUtil.Logger.Level.Info, "Enter GetCameraPermission:");
            CapabilityResponse response = new CapabilityResponse();
            try
            {
                response.CapabilityList.Add(new CapabilityList());
                CameraRuntimeDefs.PrivacyPermissionType ret = CameraDS.Instance.GetCameraPermission();
                response.CapabilityList[0].Capability.Add(new Capability()
                {
                    Key = "PrivacyPermission",
                    Value = ret.ToString()
                });
            }
            catch (Exception e)
            {
                Logger.Log(LogUtil.Logger.Level.Error, "GetCapability: " + e.Message);
            }
            return JsonConvert.SerializeObject(response);
        }

        /// <summary>
        /// Blocks the calling thread for 3000 ms, then acts only when neither package named by
        /// VantageFamilyName nor VantageBetaFamilyName is installed. It resets front camera privacy
        /// to 0 and writes a blur profile with ctrl and mode 0 using key 0. Return codes are
        /// ignored and the method always returns an empty string.
        /// </summary>
        public string RestoreDefaultAsync(string request)
        {
            Logger.Log(LogUtil.Logger.Level.Info, "RestoreDefaultAsync");

            System.Threading.Thread.Sleep(3000);

            if (!InstallationChecker.IsPackageInstalled(InstallationChecker.VantageFamilyName)
                && !InstallationChecker.IsPackageInstalled(InstallationChecker.VantageBetaFamilyName))
            {
                Logger.Info("Restore Camera Privacy");
                CameraDS.Instance?.SetCameraPrivacy(FrontCameraName, 0, bVersionDisabled);

                Logger.Info("Restore Camera Blur");
                uint uiCamBlurCtrl = 0;
                uint uiCamBlurMode = 0;
                // mdata starts from curData so other profile fields are kept; curData itself is
                // not changed, so it holds the old ctrl and mode until GetCameraBGBlur next reads
                // the device.
                BGBlurDll.BgData mdata = curData;
                mdata.ctrl = uiCamBlurCtrl;
                mdata.mode = uiCamBlurMode;
                SetBGBlur(0, mdata.data);
            }

            return string.Empty;
        }

        /// <summary>
        /// The native call returns the profile as a pointer-sized value, stored into data as an
        /// int. If the call throws, status stays 0 and data keeps its incoming value, so callers
        /// store that value as the profile.
        /// </summary>
        private int GetBGBlur(ref int data)
        {
            int status = 0;
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                status = BGBlurDll.GetBlurProfile(ref intPtr);
                data = (int)intPtr;
            }
            catch (Exception e)
            {
                Logger.Log(LogUtil.Logger.Level.Error, e.Message);
            }
            return status;
        }

        /// <summary>
        /// Callers pass key 1 to write the mode and key 0 to write the enable state. An exception
        /// is discarded and the method returns 0.
        /// </summary>
        private int SetBGBlur(int key, int value)
        {
            int iret = 0;

            try
            {
                iret = BGBlurDll.SetBlurProfile(key, value);
            }
            catch (Exception)
            {
            }
            return iret;
        }
    }
}
