/*
 * Collects display and wireless feature states into one string map by sending a capability or
 * status request over RPC for each feature and translating the numeric or text answer into a label
 * such as On, Off or Auto. GetFeatureMap runs four probes in a fixed order against one shared
 * dictionary. Each probe opens its own client, stops at its first failed check and catches its own
 * exceptions, so a failure in one never prevents the later ones from running. A feature gets a key
 * only when its reply decodes to a reportable state, so the returned map holds between zero and
 * five entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarneVel;

namespace SEHeartBeatAddin
{
    public class DisplayAgent
    {
        /// <summary>
        /// Set on the first GetInstance call and shared afterwards.
        /// </summary>
        public static DisplayAgent _instance = null;
        private static readonly object _obj = new object();


        public static DisplayAgent GetInstance()
        {
            // Locking around both the check and the assignment keeps concurrent first calls from
            // building two agents.
            lock (_obj)
            {
                if (_instance == null)
                {
                    _instance = new DisplayAgent();
                }
                return _instance;
            }
        }

        public Dictionary<string, string> GetFeatureMap()
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // A new map on every call, so entries from an earlier call never carry over.
            Dictionary<string, string> map = new Dictionary<string, string>();

            // Each probe writes only its own keys, so no probe overwrites another's entry and the
            // order affects only log order.
            GetFeatureState_OverClock_SuperResolution(ref map);
            GetFeatureState_WifiRecovery(ref map);
            GetFeatureState_GlareReduction(ref map);
            GetFeatureState_AdaptiveRefreshRate(ref map);

            stopWatch.Stop();
            // Integer division: 2500 ms logs as 2, and anything under one second logs as 0.
            Logger.Info(string.Format("---> Display Cost Time: {0}", (stopWatch.ElapsedMilliseconds)/1000));

            return map;
        }

        public void GetFeatureState_OverClock_SuperResolution(ref Dictionary<string, string> map)
        {
            Logger.Info("=====> Start OverClock and SuperResolution");
            
            RpcClient client = new RpcClient("<caller-id>");
            Request request = new Request
            {
                Contract = "Vantage.SmartEnginePerformance",
                Command = "GetAbility"
            };

            try
            {
                string response = client.MakeRequest(request.ToJson());
                Logger.Info("OverClock and SuperResolution Response: " + response);
                // The reply must be a JSON object with errorcode and payload; a nonzero errorcode
                // stops the probe before any key is written.
                JObject val = JObject.Parse(response);
                int errorCode = val["errorcode"].ToObject<int>();
                if (errorCode != 0)
                {
                    Logger.Info(string.Format("OC SR GetAbility ErrorCode is {0}, return", errorCode));
                    return;
                }

                // A JSON null or empty payload ends the method here; a missing payload field makes
                // ToString throw instead and lands in the bare catch.
                string payload = val?["payload"].ToString();
                if (string.IsNullOrEmpty(payload))
                {
                    Logger.Info("OverClock and SuperResolution Payload is NULL, return");
                    return;
                }

                // The payload text is parsed as its own object. F1003 reads 0 as no ability, 1 as
                // Off, 2 as On and 3 as present but not reported; any other value is only logged.
                int state_OverClock = JObject.Parse(payload)["F1003"].ToObject<int>();
                if (state_OverClock == 0)
                {
                    Logger.Info("No OverClock Ability");
                }
                else if (state_OverClock == 1)
                {
                    map["Features.HardwareSettings.Power.GPUOC"] = "Off";
                    Logger.Info("OverClock State is OFF");
                }
                else if (state_OverClock == 2)
                {
                    map["Features.HardwareSettings.Power.GPUOC"] = "On";
                    Logger.Info("OverClock State is ON");
                }
                else if (state_OverClock == 3)
                {
                    // Value 3 is logged and adds no key.
                    Logger.Info("Current OC return 3, no effect, so do not report");
                }
                else
                {
                    Logger.Info("OverClock State Error!, not in range");
                }

                // The payload is parsed a second time for F2001 under the same 0-to-3 scheme.
                // Because the overclock read comes first, a missing F1003 throws before this line
                // and leaves both keys unset.
                int state_SuperResolution = JObject.Parse(payload)["F2001"].ToObject<int>();
                Logger.Info(string.Format("state_SuperResolution: {0}", state_SuperResolution));
                if (state_SuperResolution == 0)
                {
                    Logger.Info("No SuperResolution Ability");
                }
                else if (state_SuperResolution == 1)
                {
                    map["Features.HardwareSettings.Display.SuperResolution"] = "Off";
                    Logger.Info("SuperResolution State OFF");
                }
                else if (state_SuperResolution == 2)
                {
                    map["Features.HardwareSettings.Display.SuperResolution"] = "On";
                    Logger.Info("SuperResolution State ON");
                }
                else if (state_SuperResolution == 3)
                {
                    Logger.Info("Current SR return 3, no effect, so do not report");
                }
                else
                {
                    Logger.Info("SuperResolution State Error! Not in Range");
                }
            }
            catch (FormatException formatException)
            {
                // FormatException is caught first so its message reaches the log; every other
                // exception falls through to the bare catch, which logs no detail.
                Logger.Info("Warning!!!, FormatMessage: " + formatException.Message);
                return;
            }
            catch
            {
                Logger.Info("Warning!!!");
                return;
            }
        }

        public void GetFeatureState_WifiRecovery(ref Dictionary<string, string> map)
        {
            Logger.Info("=====> Start WiFiRecovery");

            RpcClient client = new RpcClient("<caller-id>");
            Request request = new Request()
            {
                Contract = "Vantage.SmartWireless",
                Command = "Get-RecoveryStatus"
            };

            try
            {
                string response = client.MakeRequest(request.ToJson());
                Logger.Info("WiFi Recovery Response: " + response);

                // Same reply shape as the other probes: errorcode must be 0 and the payload
                // non-empty before the status is read.
                JObject response_json = JObject.Parse(response);
                Int32 errorcode = response_json["errorcode"].ToObject<Int32>();
                if (errorcode != 0)
                {
                    Logger.Info(string.Format("WR GetAbility ErrorCode is {0}, return", errorcode));
                    return;
                }

                string payload = response_json?["payload"].ToString();
                if (string.IsNullOrEmpty(payload))
                {
                    Logger.Info("WiFiRecovery Payload is NULL, return");
                    return;
                }

                JObject payload_json = JObject.Parse(payload);
                // The status text is compared exactly and case-sensitively: "open" gives On and
                // "close" gives Off, while values such as "Open" or "closed" only log an error.
                string _state_WiFiRecovery = payload_json["status"].ToString();

                if (_state_WiFiRecovery == "open")
                {
                    map["Features.Utilities.Network.Wifi.WifiAutoRecovery"] = "On";
                    Logger.Info("WiFiRecovery state: ON");
                }
                else if (_state_WiFiRecovery == "close")
                {
                    map["Features.Utilities.Network.Wifi.WifiAutoRecovery"] = "Off";
                    Logger.Info("WiFiRecovery state: OFF");
                }
                else
                {
                    Logger.Info("WiFiRecovery Error!, not in range");
                }

            }
            catch (FormatException formatException)
            {
                Logger.Info("Warning!!!, Message: " + formatException.Message);
                return;
            }
            catch
            {
                Logger.Info("Warning!!!");
                return;
            }
        }


        public void GetFeatureState_GlareReduction(ref Dictionary<string, string> map)
        {
            Logger.Info("=====> Start GlareReduction");

            RpcClient client = new RpcClient("<caller-id>");
            Request request = new Request()
            {
                Contract = "Vantage.SmartEngineCamera",
                Command = "GetCameraAbility"
            };

            try
            {
                string response = client.MakeRequest(request.ToJson());
                Logger.Info("Glare Reduction Response: " + response);

                JObject response_json = JObject.Parse(response);
                Int32 errorcode = response_json["errorcode"].ToObject<Int32>();
                if (errorcode != 0)
                {
                    Logger.Info(string.Format("GR GetAbility ErrorCode is {0}, return", errorcode));
                    return;
                }

                string payload = response_json?["payload"].ToString();
                if (string.IsNullOrEmpty(payload))
                {
                    Logger.Info("Glare Reduction PayLoad is NULL, return");
                    return;
                }

                // The state sits two levels down: the payload text holds an item field, and that
                // field's text is parsed again before F20061 is read.
                JObject payload_json = JObject.Parse(payload);
                string payload_item = payload_json?["item"].ToString();
                JObject item_json = JObject.Parse(payload_item);
                int _state_GlareReduction = item_json["F20061"].ToObject<Int32>();

                // 0 means no ability and writes nothing, 1 and 2 map to Off and On, and any other
                // value is only logged.
                if (_state_GlareReduction == 0)
                {
                    Logger.Info("No Glare Reduction Ability");
                }
                else if (_state_GlareReduction == 1)
                {
                    map["Features.HardwareSettings.Display.GlareReduction"] = "Off";
                    Logger.Info("Glare Reduction state: OFF");
                }
                else if (_state_GlareReduction == 2)
                {
                    map["Features.HardwareSettings.Display.GlareReduction"] = "On";
                    Logger.Info("Glare Reduction state: ON");
                }
                else
                {
                    Logger.Info("Glare Reduction state Error! Not in range");
                }

            }
            catch (FormatException formatException)
            {
                Logger.Info("Warning!!! Message: " + formatException.Message);
                return;
            }
            catch
            {
                Logger.Info("Warning!!!");
                return;
            }
        }

        public void GetFeatureState_AdaptiveRefreshRate(ref Dictionary<string, string> map)
        {
            Logger.Info("=====> Start: Adaptive Refresh");
            RpcClient client = new RpcClient("<caller-id>");
            Request request = new Request()
            {
                Contract = "Vantage.SmartEngineAdaptiveRefreshRate",
                Command = "GetAbility"
            };

            try
            {
                string response = client.MakeRequest(request.ToJson());
                Logger.Info("Adaptive Refresh Response: " + response);

                JObject response_json = JObject.Parse(response);
                Int32 errorcode = response_json["errorcode"].ToObject<Int32>();
                if (errorcode != 0)
                {
                    Logger.Info(string.Format("ARR GetAbility ErrorCode is {0}, return", errorcode));
                    return;
                }

                string payload = response_json?["payload"].ToString();
                if (string.IsNullOrEmpty(payload))
                {
                    Logger.Info("Adaptive Refresh Payload is NULL, return");
                    return;
                }

                JObject payload_json = JObject.Parse(payload);
                // An ability of 0 returns before the items are read; any nonzero value, including
                // a negative one, continues.
                int _state_Ability = payload_json["ability"].ToObject<Int32>();
                if (_state_Ability == 0)
                {
                    Logger.Info("No Adaptive Refresh Ability");
                    return;
                }
                else
                {
                    Logger.Info(string.Format(" ARR ability: {0}", _state_Ability));
                }

                // When "items" is missing, the indexer returns null and the ToString call throws,
                // and the general handler below catches that.
                string payload_item = payload_json?["items"].ToString();
                JObject item_json = JObject.Parse(payload_item);
                // F2004 inside items maps 2 to Low, 3 to Auto and 4 to High; values such as 0, 1
                // or 5 write nothing and reach the range log.
                int _state_AdaptiveRefreshRate = item_json["F2004"].ToObject<Int32>();

                Logger.Info(string.Format(" ARR state: {0}", _state_AdaptiveRefreshRate));

                if (_state_AdaptiveRefreshRate == 2)
                {
                    map["Features.HardwareSettings.Display.AdaptiveRefreshRate"] = "Low";
                    Logger.Info("Adaptive Refresh State: Low");
                }
                else if (_state_AdaptiveRefreshRate == 3)
                {
                    map["Features.HardwareSettings.Display.AdaptiveRefreshRate"] = "Auto";
                    Logger.Info("Adaptive Refresh State: Auto");
                }
                else if (_state_AdaptiveRefreshRate == 4)
                {
                    map["Features.HardwareSettings.Display.AdaptiveRefreshRate"] = "High";
                    Logger.Info("Adaptive Refresh State: High");
                }
                else
                {
                    Logger.Info("Adaptive Refresh State Error!: Not in Range");
                }



            }

            catch (FormatException formatException)
            {
                // A non-numeric ability or F2004 value lands here with its message logged; other
                // failures go to the bare catch.
                Logger.Info("Warning!!!, Message: " + formatException.Message);
                return;
            }
            catch
            {
                Logger.Info("Warning!!!");
                return;
            }


        }
    }
}
