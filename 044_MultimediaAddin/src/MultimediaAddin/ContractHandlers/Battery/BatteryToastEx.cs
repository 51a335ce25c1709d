/*
 * Decides whether this device should get a monthly toast offering a replacement battery, registers
 * or removes the scheduled task that drives it, and shows the toast when PopToast is called. The
 * lazily created singleton reads device, battery and saved display data once in Init; after that,
 * UpdateSchedule and PopToast run under one lock and work from these fields. UpdateSchedule runs a
 * fixed chain of eligibility gates before adding the task. PopToast limits showings through the
 * DisplayTimes and LastDisplayTime registry values, then asks a remote availability check, then
 * sends the notification over RPC. Each outcome is reported through AddMetrics with a reason
 * string.
 */
using Newtonsoft.Json;
using System;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs;
using Evritra.VantageService.Utilities.Packaging;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using Windows.Data.Json;
using Windows.System.UserProfile;
using Microsoft.Win32;
using Evritra.VantageService.Utilities.Addin;
using MultimediaAddin.PayloadTypes.Battery;
using SystemManagement = Evritra.VantageService.Utilities.DeviceInformation.DevicePlatform.SystemManagement;
using Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model;
using Evritra.VantageService.Utilities;
using MultimediaAddin.MetricsHelper;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;
using System.Runtime.InteropServices;

namespace MultimediaAddin.ContractHandlers.Battery
{
    internal partial class BatteryToastEx
    {
        /// <summary>
        /// Per-user registry key (opened under HKCU) that holds the display counters and, for
        /// manual testing, the LocalTest switch and override values.
        /// </summary>
        private const string KeyRegistryPath = "SOFTWARE\\Evritra\\VantageService\\AddinData\\MultimediaAddin\\Battery";

        /// <summary>
        /// Guards every instance field; Init, UpdateSchedule, Restore and PopToast all take it, so
        /// schedule changes and toast display never interleave.
        /// </summary>
        private object _lock = new object();
        /// <summary>
        /// Set only after GetDeviceInfo and ReadRegDisplayInfo have run, so a second Init call does
        /// nothing.
        /// </summary>
        private bool _init = false;
        private string _manufacturer = "";
        private EnclosureType _enclosureType;
        private BrandType _brandType;
        private string _serialNumber = "";
        private string _mtm = "";
        private string _mt = "";
        private string _geo = "";
        private string _lang = "";
        private int _batteryCount = 0;
        /// <summary>
        /// Capacity percentage used by IsBatteryRateSupport; 0 means no usable reading, and with
        /// two batteries it holds the lower of the two.
        /// </summary>
        private int _batteryRate = 0;
        /// <summary>
        /// Battery age in whole days since first use, compared against 365 by IsBatteryAgeSupport.
        /// </summary>
        private int _batteryAge = 0;
        /// <summary>
        /// In-memory copy of the DisplayTimes registry value; ReadRegDisplayInfo reloads it before
        /// each display decision.
        /// </summary>
        private int _displayTimes = 0;
        /// <summary>
        /// True when at least 30 whole days have passed since LastDisplayTime; computed in
        /// ReadRegDisplayInfo.
        /// </summary>
        private bool _isValidTimeInterval = false;

        public BatteryToastEx() { }
        static BatteryToastEx _instance = null;
        private static object _lockInstace = new object();
        // Localization
        static ResourceManager _resourceManager = new ResourceManager("MultimediaAddin.Properties.Resource", typeof(BatteryToastEx).Assembly);

        /// <summary>
        /// Returns the single shared instance, creating it under a static lock so that only one
        /// thread builds it and Init finishes before any caller receives it.
        /// </summary>
        public static BatteryToastEx Instance()
        {
            lock (_lockInstace)
            {
                if (_instance != null)
                {
                    return _instance;
                }

                _instance = new BatteryToastEx();
                _instance.Init();   // not use C# static construct
                return _instance;
            }
        }

        /// <summary>
        /// Loads device data first and display history second, so the first UpdateSchedule or
        /// PopToast already has every field it reads.
        /// </summary>
        private void Init()
        {
            lock (_lock)
            {
                if (_init)
                {
                    return;
                }

                GetDeviceInfo();
                ReadRegDisplayInfo();

                _init = true;
            }
        }

        /// <summary>
        /// Gates run in a fixed order and each failure logs, records a metric and returns. The
        /// first two gates (device type, companion app installed) leave any existing task in place.
        /// The last four (remote flag, geo, battery age, battery rate) also delete the task and its
        /// display history, so a device that stops qualifying stops getting toasts. Adding the task
        /// happens only when all six gates pass.
        /// </summary>
        public void UpdateSchedule()
        {
            lock (_lock)
            {
                LogUtil.Logger.Info("====> Start to check MessageCenterToast if support. If NOT support, then will output info contain [No MC toast], and will not call iFrame API and will not create schedule task [EvritraBatteryPartSalesMonthlyToastEx].");
                LogUtil.Logger.Info("US ---> IsEvritraLaptop");
                if (!IsEvritraLaptop())
                {
                    LogUtil.Logger.Info("No MC toast = [not Evritra Laptop]");
                    AddMetrics(false, "NotLaptop");
                    return;
                }

                LogUtil.Logger.Info("US ---> IsInstalledComsumerVantage");
                if (!IsInstalledComsumerVantage())
                {
                    LogUtil.Logger.Info("No MC toast = [no Consumer Vantage installed]");
                    AddMetrics(false, "NoVantage");
                    return;
                }

                LogUtil.Logger.Info("US ---> IsHypothesisSupport");
                if (!IsHypothesisSupport())
                {
                    LogUtil.Logger.Info("No MC toast = [not support in Hypothesis]");
                    DeleteScheduleTask();
                    AddMetrics(false, "HypothesisNotSupport");
                    return;
                }

                LogUtil.Logger.Info("US ---> IsGeoSupport");
                if (!IsGeoSupport())
                {
                    LogUtil.Logger.Info("No MC toast = [not support Geo]");
                    DeleteScheduleTask();
                    AddMetrics(false, "GeoNotSupport");
                    return;
                }

                LogUtil.Logger.Info("US ---> IsBatteryAgeSupport");
                if (!IsBatteryAgeSupport())
                {
                    LogUtil.Logger.Info("No MC toast = [battery age less than 365 days]");
                    DeleteScheduleTask();
                    AddMetrics(false, "AgeNotSupport");
                    return;
                }

                LogUtil.Logger.Info("US ---> IsBatteryRateSupport");
                if (!IsBatteryRateSupport())
                {
                    LogUtil.Logger.Info("No MC toast = [battery rate large than 90%]");
                    DeleteScheduleTask();
                    AddMetrics(false, "RateNotSupport");
                    return;
                }

                LogUtil.Logger.Info($"Support MessageCenter toast! Create schedule task with name: EvritraBatteryPartSalesMonthlyToastEx");
                AddScheduleTask();
                AddMetrics(true, "AddScheduleTask");
            }
        }

        /// <summary>
        /// Removes the scheduled task and clears the display counters unconditionally, without
        /// checking any eligibility gate.
        /// </summary>
        public void Restore()
        {
            lock (_lock)
            {
                LogUtil.Logger.Info("Restore MessageCenter toast settings. Remove schedule task and display info");
                DeleteScheduleTask();
                AddMetrics(false, "DeleteScheduleTask");
            }
        }

        /// <summary>
        /// Three checks in order, and the cheapest comes first: local display history, then the
        /// remote sale-availability call, then the notification RPC. The counter is written back
        /// only after a successful display.
        /// </summary>
        public void PopToast()
        {
            lock (_lock)
            {
                LogUtil.Logger.Info("====> Start to check if can show MessageCenterToast. If can NOT show, then will output info contain [Not show MC toast] ");
                if (!IsValidTimeToShowToast())
                {
                    LogUtil.Logger.Info($"Not show MC toast ---> Invalid time to show");
                    AddMetrics(false, "InvalidTime");
                    return;
                }

                if (!HasBatteryFormPartsSale())
                {
                    LogUtil.Logger.Info($"Not show MC toast ---> No Battery Sale due to iFrame API response");
                    AddMetrics(false, "NoBatterySale");
                    return;
                }

                if (!ShowMessageCenterToast())
                {
                    LogUtil.Logger.Info($"Not show MC toast ---> ShowMessageCenterToast failed!");
                    AddMetrics(false, "ShowToastFailed");
                    return;
                }

                LogUtil.Logger.Info($"Show MC toast ---> ShowMessageCenterToast successful! times = {_displayTimes}");
                // The pre-increment stores the new count. For example, after a successful second
                // showing the registry holds 2; after the third it holds 3, and
                // IsValidTimeToShowToast then blocks all later calls.
                UpdateRegDisplayInfo(++_displayTimes);
                AddMetrics(true, "ShowToastSuccess");
            }
        }

        /// <summary>
        /// Runs UpdateSchedule, PopToast or Restore for the commands add2, pop2 and del2, but only
        /// when a LocalTest value exists under the registry key. Any other command or a null
        /// request returns at once, and any exception is logged, not thrown.
        /// </summary>
        public void LocalTestForDebug(Request req)
        {
            try
            {
                if (req == null)
                {
                    return;
                }

                if (req.Command != "add2" && req.Command != "pop2" && req.Command != "del2")
                {
                    return;
                }

                LogUtil.Logger.Info($"Load registry mock data for local test: {req}");
                bool localTest = false;
                // The value's content is ignored; RetrieveRegStringValue reports true for any
                // string stored under LocalTest except the literal "null".
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyRegistryPath))
                {
                    if (key != null)
                    {
                        string itemValue = "";
                        localTest = RetrieveRegStringValue(key, "LocalTest", ref itemValue);
                        key.Close();
                    }
                }

                LogUtil.Logger.Info("Load registry mock data for local test --> cmd: " + req.Command);
                if (localTest)
                {
                    if (req.Command == "add2")
                    {
                        UpdateSchedule();
                    }
                    else if (req.Command == "pop2")
                    {
                        PopToast();
                    }
                    else if (req.Command == "del2")
                    {
                        Restore();
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"LocalTestForDebug Exception: " + e.Message);
            }
        }

        // Notification: https://msdn.microsoft.com/en-us/windows/uwp/launch-resume/adaptive-and-interactive-toast-notifications
        private bool ShowMessageCenterToast()
        {
            try
            {
                // The payload is built with localized text if available, otherwise with the
                // English defaults.
                string strPayloadJson = string.Empty;
                GetToastRequestPayload(ref strPayloadJson);

                MessageCenterRequest req = new MessageCenterRequest { Contract = "NotificationCenter", Command = "Add-Notification", Payload = strPayloadJson };
                LogUtil.Logger.Info($"Add-Notification request: {req}");
                // The notification is sent as an RPC request; success is judged only by a zero
                // ErrorCode in the parsed response.
                string response = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D").MakeRequest(req.ToJson(), null, null);
                // A response that parses to null gives a null ErrorCode, which is not equal to 0,
                // so the result is false. Any exception also ends in false below.
                bool success = Response.FromJson(response)?.ErrorCode == 0;
                LogUtil.Logger.Info($"Add-Notification response: success = [{success}],\r\n{response}");
                return success;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("ShowMessageCenterToast Exception: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// The protocol parameter string is the activation target, and the payload Id repeats the
        /// notificationid found inside that string.
        /// </summary>
        private void GetToastRequestPayload(ref string strPayload)
        {
            string strParam = "evritra-vantage3:device-settings?shopbatteries=1&source=CompanionMessageCenter&notificationid=ABC1A4B3-C2E9-4531-BDA2-A65A7682DC2A&buttonclicked=content&src=CompanionMessageCenter&activationType=protocol";
            BodyType body = new BodyType { Type = "protocol", Param = strParam };  // goto iFrame: battery parts sales

            string titleDesc = "Short battery life?";
            string contentDesc = "Your battery capacity has considerably decreased lately. Buy a new battery now to enjoy long battery life and work for hours without interruptions!";
            // Both defaults are replaced only when the title and the body both have non-blank
            // localized text, so the toast never mixes languages.
            GetToastNativeText(ref titleDesc, ref contentDesc);

            PayloadType payload = new PayloadType
            {
                Id = "ABC1A4B3-C2E9-4531-BDA2-A65A7682DC2A",  // for differentiate toast (hard code for now)
                Title = titleDesc,
                Content = contentDesc,
                Initiative = "Parts",
                Actions = new ActionType { Body = body }
            };

            strPayload = payload.ToJson();
        }

        /// <summary>
        /// Reloads the registry first so values changed outside this process count. With 0 showings
        /// the toast is always allowed. With 1 or 2 showings it is allowed only when 30 days have
        /// passed since the last one. With 3 or more it is never allowed. For example, count 1 and
        /// last shown 10 days ago gives false.
        /// </summary>
        private bool IsValidTimeToShowToast()
        {
            ReadRegDisplayInfo();
            LogUtil.Logger.Info($"Toast displayTimes={_displayTimes}, ValidTimeInterval={_isValidTimeInterval}");
            if (_displayTimes >= 3)
            {
                return false;
            }

            if (_displayTimes > 0 && _displayTimes < 3 && !_isValidTimeInterval)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and returns 64 lowercase hex characters: BitConverter gives
        /// "AB-0F-…", and removing the dashes and lowering the case gives "ab0f…".
        /// </summary>
        private static string SHA256(string str)
        {
            byte[] SHA256Data = System.Text.Encoding.UTF8.GetBytes(str);
            SHA256Managed Sha256 = new SHA256Managed();
            byte[] by = Sha256.ComputeHash(SHA256Data);

            string sha256 = BitConverter.ToString(by);
            sha256 = sha256.Replace("-", "");

            return sha256.ToLower();
        }

        /// <summary>
        /// Returns the whole response body, or an empty string on any exception; the caller treats
        /// an empty string as no result.
        /// </summary>
        private string CallPartsSaleAPI(string url)
        {
            HttpWebResponse responseCN = null;
            try
            {
                responseCN = (HttpWebResponse)WebRequest.Create(url).GetResponse();
                string encoding = responseCN.ContentEncoding;
                // An empty or missing ContentEncoding header falls back to UTF-8 for decoding the
                // body.
                if (encoding == null || encoding.Length < 1)
                {
                    encoding = "UTF-8"; 
                }

                var responseBody = new System.IO.StreamReader(responseCN.GetResponseStream(), Encoding.GetEncoding(encoding)).ReadToEnd();
                responseCN.Close();
                return responseBody;
            }
            catch (Exception e)
            {
                if (responseCN != null)
                {
                    responseCN.Close();
                }
                LogUtil.Logger.Error(@"CallPartsSaleAPI Exception: " + e.Message);
            }

            return "";
        }

        private bool AnalysisPartsSaleResponse(string responseJson)
        {
            try
            {
                BatteryToastResponse res = Evritra.VantageService.Utilities.SerializeUtil.Serialization<BatteryToastResponse>.FromJson(responseJson);
                // Only a response with Code 0 and a non-null Data.PartIframe counts as available.
                // If deserialization returns null, reading res.Code throws and the catch reports
                // IFrameResponseException.
                if (res.Code != 0 || res.Data == null || res.Data.PartIframe == null)
                {
                    AddMetrics(false, "InvalidIFrameResponse");
                    LogUtil.Logger.Info("Sale Response data null. " + responseJson);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                AddMetrics(false, "IFrameResponseException");
                LogUtil.Logger.Error("AnalysisPartsSaleResponse Exception: " + e.Message);
                return false;
            }
        }

        private bool HasBatteryFormPartsSale()
        {
            LogUtil.Logger.Info("Try to check if iFrame API is available");
            // The signature is computed over this exact query string, so the order and spelling of
            // the fields decide the hash; the signature is appended last and is not itself hashed.
            string param = "commodityId=BATTERY&sn=" + _serialNumber + "&mtm=" + _mtm + "&countryCode=" + _geo + "&language=" + _lang + "&source=CompanionMessageCenter";
            string signature = SHA256(param);
            // The addin setting PartsSaleServer points the check at another server (e.g. one on this machine).
            string server = AddinSetting.LocalMachine.Read("PartsSaleServer") ?? "https://pcsupport.example";
            // The final URL is the chosen server plus the fixed API path, the plain query and the
            // signature.
            string url = server + "/api/v4/upsell/parts/availabilitycheck?" + param + "&signature=" + signature;
            LogUtil.Logger.Info("iFrame API request: " + url);
            string response = CallPartsSaleAPI(url);
            if (response == null || response.Length < 1)
            {
                AddMetrics(false, "InvalidAPIResult");
                LogUtil.Logger.Info("Sale Response null. " + response);
                return false;
            }

            LogUtil.Logger.Info("iFrame API response: " + response);
            return AnalysisPartsSaleResponse(response);
        }

        /// <summary>
        /// Order matters. GetDeviceInfoFromMemory sets _brandType, which GetBatteryAge needs to
        /// pick its date source. The registry debug override runs last so its values win. A throw
        /// in any earlier step skips the later ones, including the override.
        /// </summary>
        private void GetDeviceInfo()
        {
            try
            {
                // get from memory
                GetDeviceInfoFromMemory();
                GetBatteryAge();
                GetBatteryCapacityRate();

                // get from registry for manual test
                GetDeviceInfoForDebug();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("GetDeviceInfo Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Copies the SMBIOS and OS values once into fields; the serial number, MTM, geo and
        /// language later feed the sale query and every metric event.
        /// </summary>
        private void GetDeviceInfoFromMemory()
        {
            _manufacturer = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.Manufacturer;
            _enclosureType = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.EvritraEnclosureType;
            _brandType = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.Brand;
            _serialNumber = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.EvritraSerialNumber;
            _mtm = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.Mtm;
            _mt = Evritra.VantageService.Utilities.DeviceInformation.Device.Smbios.Mt;
            _geo = Evritra.VantageService.Utilities.DeviceInformation.Device.Os.CurrentGeo;
            _lang = Evritra.VantageService.Utilities.DeviceInformation.Device.Os.CurrentLocale;
            LogUtil.Logger.Info($"DeviceInfo: {_manufacturer}, {_enclosureType}, {_brandType}, {_serialNumber}, {_mtm}, {_mt}, {_geo}, {_lang}");
        }

        /// <summary>
        /// When LocalTest exists, battery rate and age and the identity strings are replaced from
        /// the registry. The defaults 88 and 400 pass both thresholds (88 ≤ 90, 400 ≥ 365), so a
        /// bare LocalTest value makes the battery gates succeed.
        /// </summary>
        private void GetDeviceInfoForDebug()
        {
            try
            {
                // get from registry
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyRegistryPath))
                {
                    if (key != null)
                    {
                        string value = "";
                        bool localTest = RetrieveRegStringValue(key, "LocalTest", ref value);
                        if (localTest)
                        {
                            _batteryRate = (int)key.GetValue("BatteryRate", 88);
                            _batteryAge = (int)key.GetValue("BatteryAge", 400);
                            // RetrieveRegStringValue blanks its target first, so a missing Mt,
                            // Mtm, Geo, Lang or SerialNumber value sets that field to an empty
                            // string rather than keeping the device value.
                            RetrieveRegStringValue(key, "Mt", ref _mt);
                            RetrieveRegStringValue(key, "Mtm", ref _mtm);
                            RetrieveRegStringValue(key, "Geo", ref _geo);
                            RetrieveRegStringValue(key, "Lang", ref _lang);
                            RetrieveRegStringValue(key, "SerialNumber", ref _serialNumber);
                        }
                        key.Close();
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("GetDeviceInfoForDebug Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Uses the literal "null" as the missing-value marker. A stored string "null" therefore
        /// counts as absent, and a non-string value makes the cast throw, which the callers catch.
        /// </summary>
        private bool RetrieveRegStringValue(RegistryKey key, string itemName, ref string itemValue)
        {
            itemValue = "";
            if (key != null)
            {
                string value = (string)key.GetValue(itemName, "null");
                if (value != "null")
                {
                    itemValue = value;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads per-battery capacity percentages and reduces them to one number. For example, one
        /// battery at 85 gives 85, and two batteries at 80 and 95 give 80. A count of 0, or a zero
        /// rate for any present battery, gives 0, which later fails IsBatteryRateSupport. If
        /// BatteryInfo is invalid, the field keeps its prior value.
        /// </summary>
        private void GetBatteryCapacityRate()
        {
            try
            {
                if (!BatteryInfo.IsValidate())
                {
                    LogUtil.Logger.Info($"BatteryInfo is invalid");
                    return;
                }

                LogUtil.Logger.Info($"BatteryInfo is validate");
                int batteryRate1 = 0;
                int batteryRate2 = 0;
                BatteryInfo.GetBatteryCapacityRate(ref _batteryCount, ref batteryRate1, ref batteryRate2);
                LogUtil.Logger.Info($"BatteryCount = {_batteryCount}, Rate1 = {batteryRate1}, Rate2 = {batteryRate2}");
                if (_batteryCount == 0)
                {
                    _batteryRate = 0;
                    LogUtil.Logger.Info($"BatteryCount = {_batteryCount}");
                    return;
                }

                if (_batteryCount == 1 && batteryRate1 == 0)
                {
                    _batteryRate = 0;
                    LogUtil.Logger.Info($"BatteryCount = {_batteryCount}, Rate = {_batteryRate}");
                    return;
                }

                // maybe issue: one battery error, and another battery is good
                if (_batteryCount == 2)
                {
                    // A single zero reading out of two makes the whole rate 0, even if the other
                    // battery reports a valid value.
                    if (batteryRate1 == 0 || batteryRate2 == 0)
                    {
                        _batteryRate = 0;
                        LogUtil.Logger.Info($"BatteryCount = {_batteryCount}, Rate = {_batteryRate}");
                        return;
                    }
                }

                // The rate is assigned only for one or two batteries; any other count leaves
                // _batteryRate unchanged.
                if (_batteryCount == 1)
                {
                    _batteryRate = batteryRate1;
                }
                if (_batteryCount == 2)
                {
                    _batteryRate = batteryRate1 < batteryRate2 ? batteryRate1 : batteryRate2;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("GetBatteryCapacityRate Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Requires the fixed manufacturer string, compared without regard to case. The
        /// machine-type exception is checked before the enclosure test, so that one model passes
        /// whatever its enclosure type. All other models must report one of the two listed
        /// enclosure types.
        /// </summary>
        private bool IsEvritraLaptop()
        {
            LogUtil.Logger.Info($"IsEvritraLaptop, manufacturer={_manufacturer},mt={_mt},enclosureType={_enclosureType}");

            if (!_manufacturer.Equals("EVRITRA", StringComparison.OrdinalIgnoreCase))
            {
                LogUtil.Logger.Info("Not Evritra product. manufacturer: " + _manufacturer);
                return false;
            }

            if (IsThinkBookPlusG5())
            {
                return true;
            }

            if (_enclosureType != EnclosureType.EnclosureHighPerformance && _enclosureType != EnclosureType.EnclosureSlim)
            {
                LogUtil.Logger.Info($"Not supported enclosureType. enclosureType = {_enclosureType}, mt = {_mt}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only for the single machine-type value, compared without regard to case; a null or
        /// blank _mt gives false.
        /// </summary>
        private bool IsThinkBookPlusG5()
        {
            return !string.IsNullOrWhiteSpace(_mt) && _mt.Equals("21N9", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Either the release or the beta package family of the companion app is enough.
        /// </summary>
        private bool IsInstalledComsumerVantage()
        {
            if (InstallationChecker.IsPackageInstalled(InstallationChecker.VantageFamilyName) || InstallationChecker.IsPackageInstalled(InstallationChecker.VantageBetaFamilyName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Asks the device-filter contract to evaluate one named variable. Only a Result whose
        /// string form equals "true", ignoring case, enables the feature, so a boolean true
        /// ("True") passes. A null response, payload or result, or any exception, leaves false.
        /// </summary>
        private bool IsHypothesisSupport()
        {
            bool result = false;
            try
            {
                var req = new Request
                {
                    Contract = "Utilities.DeviceFilter",
                    Command = "calc",
                    Payload = "{\"var\":\"HypothesisGroups.BatteryPartSalesToastFeatureEx\"}"//hard code configuristion name, could be configured from Hypothesis side
                };
                string response = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D").MakeRequest(req.ToJson(), null, null);
                LogUtil.Logger.Info($"IsHypothesisSupport response = {response}");
                if (response != null)
                {
                    var payload = Response.FromJson(response)?.Payload;
                    if (payload != null)
                    {
                        var res = Evritra.VantageService.Utilities.SerializeUtil.Serialization<DeviceFilterResponse>.FromJson(payload)?.Result;
                        if (res != null)
                        {
                            result = string.Equals(res.ToString(),"true", StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"IsHypothesisSupport Exception: {e.ToString()}");
            }

            return result;
        }

        /// <summary>
        /// Passes only for 1 to 90 percent inclusive. For example, 90 passes, 91 fails, and 0 (no
        /// usable reading) fails.
        /// </summary>
        private bool IsBatteryRateSupport()
        {
            LogUtil.Logger.Info($"batteryRate = {_batteryRate}, supportToast = {_batteryRate > 0 && _batteryRate <= 90}.");
            return _batteryRate > 0 && _batteryRate <= 90;
        }

        /// <summary>
        /// Passes at 365 days or more; 364 fails.
        /// </summary>
        private bool IsBatteryAgeSupport()
        {
            LogUtil.Logger.Info($"batteryAge = {_batteryAge}, supportToast = {_batteryAge >= 365}.");
            return _batteryAge >= 365;
        }

        private void GetBatteryAge()
        {
            // The brand decides which native source supplies the first-use date string, and the
            // string is then turned into whole days.
            string strFirstUseDate = _brandType == BrandType.Think ? GetThinkBatteryFirstUseDate() : GetIdeaBatteryFirstUseDate();
            _batteryAge = GetBatteryAgeFromFirstUseDate(strFirstUseDate);
            LogUtil.Logger.Info($"batteryAge = {_batteryAge}, firstUseDate = {strFirstUseDate}.");
        }

        /// <summary>
        /// Already having the task counts as success and returns before the display-history reset,
        /// so repeated UpdateSchedule calls keep the existing count. Otherwise a monthly task is
        /// registered. The method returns true whether or not the registration succeeded; the
        /// outcome shows only in the metrics.
        /// </summary>
        private bool AddScheduleTask()
        {
            if (IsExistScheduleTask())
            {
                LogUtil.Logger.Info("MC toast has already existed schedule toast!");
                AddMetrics(false, "TaskExist");
                return true;
            }

            // Spreads the first trigger over about a week (604800 seconds), plus 30 seconds, so
            // devices do not all fire at the same moment.
            int randomSecond = CommonRequest.GetRandomNumber(604800) + 30; // (0, 7 * 24 * 3600)
            DateTime triggerTime = DateTime.Now.AddSeconds(randomSecond);
            // The trigger's day of the month becomes the monthly run day, and triggerTime, in
            // sortable "s" format, is the start boundary.
            int[] dates = { triggerTime.Day };

            ScheduleSubArgs args = new ScheduleSubArgs
            {
                Schedules = new[]
                {
                    new ScheduleSubscription
                    {
                        // UnRegisterScheduleEvent and the GetNextRunTime query refer to this same
                        // task name, so all three must stay identical.
                        TaskName = "EvritraBatteryPartSalesMonthlyToastEx",
                        Triggers = new[]
                        {
                            ScheduleTrigger.CreateMonthlyTrigger(
                                dates, triggerTime.ToString("s"), "00:00:00", MonthsOfYear.All)
                        }
                    }
                }
            };

            int ret = Evritra.VantageService.Utilities.EventHub.EventHelper.RegisterEvent(args);
            LogUtil.Logger.Info($"MC toast register schedule task. result = {ret}. triggerTime = {triggerTime}");
            // metrics
            bool result = ret == 0;
            string reason = result ? "CreateTaskSuccess" : "CreateTaskFailed";
            // After this the display history is reset to 0, with LastDisplayTime set to now. With
            // a count of 0 the 30-day interval is not checked, so the first toast after a new task
            // is allowed at once.
            AddMetrics(result, reason);
            // reset
            UpdateRegDisplayInfo(0);
            return true;
        }

        /// <summary>
        /// The registry display history is cleared whatever result the unregister call gives, and
        /// the method always returns true.
        /// </summary>
        private bool DeleteScheduleTask()
        {
            int ret = Evritra.VantageService.Utilities.EventHub.EventHelper.UnRegisterScheduleEvent("EvritraBatteryPartSalesMonthlyToastEx");
            LogUtil.Logger.Info($"UnRegister MC toast schedule task. result = {ret}");

            DeleteRegDisplayInfo();

            return true;
        }

        /// <summary>
        /// The task counts as existing only when GetNextRunTime returns ErrorCode 0 with a
        /// non-blank payload. A blank response, a parse that yields null (which throws here) or any
        /// other exception gives false.
        /// </summary>
        private bool IsExistScheduleTask()
        {
            try
            {
                Request req = new Request { Contract = "GarneVel.EventHub", Command = "GetNextRunTime", Payload = "EvritraBatteryPartSalesMonthlyToastEx"};
                string response = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D").MakeRequest(req.ToJson(), null, null);
                LogUtil.Logger.Info("MC toast schedule GetNextRunTime response: " + response);
                if (!string.IsNullOrWhiteSpace(response))
                {
                    var returnCode = Response.FromJson(response).ErrorCode;
                    var nextTime = Response.FromJson(response).Payload;
                    return returnCode == 0 && !string.IsNullOrWhiteSpace(nextTime);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("IsExistScheduleTask Exception: " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// The in-memory count is reset before the registry is touched, so it reads 0 even if
        /// opening or deleting fails.
        /// </summary>
        private void DeleteRegDisplayInfo()
        {
            _displayTimes = 0;  // reset
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyRegistryPath, true))
                {
                    if (key != null)
                    {
                        // The false argument makes a missing value a no-op rather than an error.
                        key.DeleteValue("DisplayTimes", false);
                        key.DeleteValue("LastDisplayTime", false);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("DeleteRegDisplayInfo Exception: " + e.Message);
            }
        }

        private void UpdateRegDisplayInfo(int times)
        {
            _displayTimes = times;    // save
            CommonRequest.WriteRegDword(KeyRegistryPath, "DisplayTimes", _displayTimes);
            // Written with the invariant culture so that ReadRegDisplayInfo, which parses with the
            // invariant culture, reads the same instant back.
            string dateTime = DateTime.Now.ToString(CultureInfo.InvariantCulture);
            CommonRequest.WriteRegString(KeyRegistryPath, "LastDisplayTime", dateTime);
        }

        /// <summary>
        /// Returns true only when the key exists. When it does not, _displayTimes is 0 and
        /// _isValidTimeInterval keeps its earlier value, which is not consulted at a count of 0.
        /// </summary>
        private bool ReadRegDisplayInfo()
        {
            try
            {
                _displayTimes = 0;

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyRegistryPath))
                {
                    if (key != null)
                    {
                        // The cast expects a DWORD; a value of another type throws and is logged
                        // by the catch below.
                        _displayTimes = (int)key.GetValue("DisplayTimes", 0);

                        string lastDisplayTime = "";
                        RetrieveRegStringValue(key, "LastDisplayTime", ref lastDisplayTime);
                        // A missing or unparsable timestamp leaves DateTime.MinValue, so the span
                        // becomes huge and the interval counts as elapsed.
                        DateTime.TryParse(lastDisplayTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTime);
                        TimeSpan timeSpan = DateTime.Now - dateTime;
                        // The cast truncates the days. For example, 29.9 days becomes 29 and
                        // fails, while 45 days passes.
                        _isValidTimeInterval = (int)timeSpan.TotalDays >= 30;

                        key.Close();
                        LogUtil.Logger.Info($"display info in registry: times={_displayTimes}, time={lastDisplayTime}");
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"ReadRegDisplayInfo Default exception: {_displayTimes}, " + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Reads the geo allow-list from the BatteryToastGeoEx cloud setting. A missing Geo key or
        /// a non-array value allows every geo. A present array allows only geos it contains,
        /// compared without regard to case, so an empty array allows none. A parse error or a
        /// non-string entry throws and gives false.
        /// </summary>
        private bool IsGeoSupport()
        {
            try
            {
                var jsonObj = JsonObject.Parse(AddinEnvironment.CloudSettings["BatteryToastGeoEx"]); //need be defined by hypothesis side: BatteryToastGeoEx
                if (jsonObj == null || !jsonObj.ContainsKey("Geo"))
                {
                    LogUtil.Logger.Info("MC toast: no battery Geo filter");
                    return true; // set default: can pop toast
                }

                var jsonValue = jsonObj["Geo"];
                if (jsonValue == null || jsonValue.ValueType != JsonValueType.Array)
                {
                    LogUtil.Logger.Info("MC toast: Geo filter list is null");
                    return true; // set default: can pop toast
                }

                var geoArray = jsonValue.GetArray();
                foreach (var geo in geoArray)
                {
                    if (_geo.Equals(geo.GetString(), StringComparison.OrdinalIgnoreCase))
                    {
                        LogUtil.Logger.Info("MC toast: current Geo support toast!");
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("IsGeoSupport Exception: " + e.Message);
                return false;
            }

            return false;
        }

        /// <summary>
        /// The native buffer is released in finally, even when the pointer is still IntPtr.Zero
        /// because BatteryInfo was invalid or the allocation threw. The string is copied out before
        /// the release.
        /// </summary>
        private string GetThinkBatteryFirstUseDate()
        {
            LogUtil.Logger.Info($"GetThinkBatteryFirstUseDate begin: brandType = {_brandType}");

            string strFirstUseDate = "";
            IntPtr ptrManufactureDate = IntPtr.Zero;
            try
            {
                if (BatteryInfo.IsValidate())
                {
                    ptrManufactureDate = BatteryInfo.AllocateThinkBatteryFirstUsedDate();
                    strFirstUseDate = Marshal.PtrToStringUni(ptrManufactureDate);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("AllocateThinkBatteryFirstUsedDate Exception: " + e.Message);
            }
            finally
            {
                BatteryInfo.FreeThinkBatteryFirstUsedDate(ptrManufactureDate);
            }

            LogUtil.Logger.Info($"think firstUseDate = {strFirstUseDate}, memory free = [{ptrManufactureDate}]");
            return strFirstUseDate;
        }

        /// <summary>
        /// Returns whole days since first use, with the fraction dropped by the cast. For example,
        /// 400.7 days gives 400.
        /// </summary>
        private int GetBatteryAgeFromFirstUseDate(string strFirstUseDate)
        {
            DateTime currentTime = DateTime.Now;
            DateTime.TryParse(strFirstUseDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime firstUseTime);
            return (int)(currentTime - firstUseTime).TotalDays;
        }

        private void GetToastNativeText(ref string titleDesc, ref string contentDesc)
        {
            var language = GetPreferredLanguage();
            var culture = new CultureInfo(language);

            string titleNLS = GetNLSString("ToastTitle", culture);
            string contentNLS = GetNLSString("ToastContext", culture);
            if (!string.IsNullOrWhiteSpace(titleNLS) && !string.IsNullOrWhiteSpace(contentNLS))
            {
                titleDesc = titleNLS;
                contentDesc = contentNLS;
            }
        }

        /// <summary>
        /// Takes the user's first preferred language, lowercased, and reduces it to its two-letter
        /// code; "fr-ca" gives "fr". With no preferences it uses "en".
        /// </summary>
        private string GetPreferredLanguage()
        {
            var fullName = GlobalizationPreferences.Languages.FirstOrDefault()?.ToLower() ?? "en";
            var shortName = new CultureInfo(fullName).TwoLetterISOLanguageName ?? "en";
            LogUtil.Logger.Info($"First preferred language: fullName={fullName},shortName={shortName}");

            return shortName;
        }

        /// <summary>
        /// The resource manager applies its culture fallback, so an unsupported language can
        /// resolve to neutral resources or null; GetToastNativeText then keeps the English
        /// defaults.
        /// </summary>
        private string GetNLSString(string key, CultureInfo culture)
        {
            return _resourceManager.GetString(key, culture);
        }

        /// <summary>
        /// Every gate and display outcome goes through here; the flag is sent as the string "True"
        /// or "False", together with the device's MTM, geo and serial number.
        /// </summary>
        private void AddMetrics(bool isShowToast, string reasonDesc)
        {
            var eventObj = EventFactory.CreateBatterySalesToastExEvent(isShowToast ? "True" : "False", reasonDesc, _mtm, _geo, _serialNumber);
            EventLogger.Instance.Log(eventObj);
        }
    }
}
