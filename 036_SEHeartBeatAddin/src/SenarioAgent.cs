/*
 * Reports the automatic-mode switch and the current scene mode for the heartbeat map through two
 * RPC calls to the scenario contract. GetFeatureMap wraps a single lookup, which asks for ability
 * first and only then for the scene status, writing up to two keys. The ability answer is kept in
 * the static _ability flag, which all callers share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GarneVel;
using LogUtil = Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;


namespace SEHeartBeatAddin
{
    public class SenarioAgent
    {
        public static SenarioAgent _instance = null;
        /// <summary>
        /// Set to true when an ability query answers 1; nothing in this class resets it, so it
        /// stays true for the rest of the process.
        /// </summary>
        public static bool _ability = false;
        // Lock synchronization object
        private static readonly object _obj = new object();

        public static SenarioAgent GetInstance()
        {
            lock (_obj)
            {
                if (_instance == null)
                {
                    _instance = new SenarioAgent();
                }
                return _instance;
            }
        }


        /// <summary>
        /// Retrieves a map of feature states.
        /// </summary>
        /// <returns>A dictionary containing feature names as keys and their states as values.</returns>
        public Dictionary<string, string> GetFeatureMap()
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            Dictionary<string, string> map = new Dictionary<string, string>();
            GetFeatureState_AutoMatic_CurrentMode(ref map);
            stopwatch.Stop();
            // Whole seconds by integer division, so a lookup under 1,000 ms logs 0.
            LogUtil.Logger.Info($"---> Senario Cost Time: {stopwatch.ElapsedMilliseconds/1000}");
            return map;
        }



        public void GetFeatureState_AutoMatic_CurrentMode(ref Dictionary<string, string> map)
        {
            LogUtil.Logger.Info("=====> Start Scenario");
            // One client serves both the ability call and the scene status call.
            RpcClient rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
            Evritra.VantageService.Utilities.Contract.Request req = new Evritra.VantageService.Utilities.Contract.Request()
            {
                Contract = "Vantage.SmartScenarioAddin",
                Command = "GetAbility"
            };

            // Only the ability query is guarded. A caught exception, a nonzero error code, an
            // empty payload or any answer other than 1 ends the lookup with no keys added.
            try
            {
                string response = rpcClient.MakeRequest(req.ToJson());
                LogUtil.Logger.Info("Scenario Payload resposne: " + response);
                JObject rpcResult = JObject.Parse(response);

                int errCode = rpcResult["errorcode"].ToObject<int>();
                if (errCode != 0)
                {
                    LogUtil.Logger.Info($"Attention ErrorCode is {errCode}, return");
                    return;
                }

                if (string.IsNullOrEmpty(rpcResult["payload"].ToString()))
                {
                    LogUtil.Logger.Info("Scenario GetAbility Payload is NULL, return");
                    return;
                }

                // The payload is compared as text, so both a number 1 and a string "1" count as
                // ability.
                string status = rpcResult["payload"].ToString();
                if (status == "0")
                {
                    LogUtil.Logger.Info("No Senario ability, return");
                    return;
                }
                else if (status == "1")
                {
                    _ability = true;
                }
                else
                {
                    LogUtil.Logger.Info("Scenario Error! Not in range");
                    return;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("Warning!!! Message: " + e.Message);
                return;
            }

            if (!_ability) 
            {
                return;
            }

            // This second call and the parsing after it run outside the try. An exception here
            // leaves GetFeatureMap, so its task in GetSEHeartBeatMetricsMap ends Faulted and this
            // agent adds nothing to the merged map.
            req = new Evritra.VantageService.Utilities.Contract.Request()
            {
                Contract = "Vantage.SmartScenarioAddin",
                Command = "GetSceneStatus"
            };

            string GetSenarioResult = rpcClient.MakeRequest(req.ToJson());
            JObject GetSenarioResult_payload = JObject.Parse(GetSenarioResult);

            // ErrorCode
            int errCode2 = GetSenarioResult_payload["errorcode"].ToObject<int>();
            if (errCode2 != 0)
            {
                LogUtil.Logger.Info($"Get SceneStatus ErrorCode is {errCode2}, return");
                return;
            }

            string payLoad = GetSenarioResult_payload["payload"].ToString();
            if (string.IsNullOrEmpty(payLoad))
            {
                LogUtil.Logger.Info("GetSceneStatus payload is null, return");
                return;
            }

            // chgtype sets the automatic switch: 1 is Off and 2 is On. Any other value returns
            // before stype is read, so no key at all is written.
            int chgtype = JObject.Parse(payLoad)["chgtype"].ToObject<int>();
            if (chgtype == 1)
            {
                map["Features.HardwareSettings.Modes.Automatic"] = "Off";
                LogUtil.Logger.Info("Scenario auto state: Off");
            }
            else if (chgtype == 2)
            {
                map["Features.HardwareSettings.Modes.Automatic"] = "On";
                LogUtil.Logger.Info("Scenario auto state: On");
            }
            else
            {
                LogUtil.Logger.Info("Scenario Error! Not in range");
                return;
            }


            // stype is parsed again from the same payload text, and the label combines it with
            // chgtype. For example, chgtype 2 with stype 5 gives Automatic On and CurrentMode
            // AutoGaming, while chgtype 1 with stype 8 gives ManualMeeting. An stype of 7, below 3
            // or above 9 keeps Automatic but adds no CurrentMode.
            int stype = JObject.Parse(payLoad)["stype"].ToObject<int>();
            if (stype == 3)
            {
                map["Features.HardwareSettings.Modes.CurrentMode"] = (chgtype == 2) ? "AutoCommon" : "ManualCommon";
                LogUtil.Logger.Info($"Current Senario Mode: Common");
            }
            else if (stype == 4)
            {
                map["Features.HardwareSettings.Modes.CurrentMode"] = (chgtype == 2) ? "AutoLearning" : "ManualLearning";
                LogUtil.Logger.Info($"Current Senario Mode: Learning");
            }
            else if (stype == 5)
            {
                map["Features.HardwareSettings.Modes.CurrentMode"] = (chgtype == 2) ? "AutoGaming" : "ManualGaming";
                LogUtil.Logger.Info($"Current Senario Mode: Gaming");
            }
            else if (stype == 6)
            {
                map["Features.HardwareSettings.Modes.CurrentMode"] = (chgtype == 2) ? "AutoMedia" : "ManualMedia";
                LogUtil.Logger.Info($"Current Senario Mode: Media");
            }
            else if (stype == 8)
            {
                map["Features.HardwareSettings.Modes.CurrentMode"] = (chgtype == 2) ? "AutoMeeting" : "ManualMeeting";
                LogUtil.Logger.Info($"Current Senario Mode: Meeting");
            }
            else if (stype == 9)
            {
                map["Features.HardwareSettings.Modes.CurrentMode"] = (chgtype == 2) ? "AutoCreative" : "ManualCreative";
                LogUtil.Logger.Info($"Current Senario Mode: Creative");
            }
            else
            {
                LogUtil.Logger.Info("Current Senario Mode Error! Not in range");
            }
        }


    }
}
