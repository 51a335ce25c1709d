/*
 * Reports the display color-management profile as one map entry by querying the color manager over
 * RPC in two steps: an ability check, then a state read. A caller takes the shared instance and
 * calls GetFeatureMap, which creates a fresh dictionary and hands it to GetFeatureState_Xrite to
 * fill. The entry is added only when both replies carry errorcode 0 and a non-empty payload, the
 * ability is 1 and the state is from 1 to 5. Any other outcome leaves the map empty, and every
 * exception is logged and swallowed.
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
    public class ColorAgent
    {
        /// <summary>
        /// Stays null until the first GetInstance call creates the shared agent.
        /// </summary>
        public static ColorAgent _instance = null;
        private static readonly object _obj = new object();


        public static ColorAgent GetInstance()
        {
            // The lock makes the null check and the construction one step, so concurrent first
            // callers all receive the same instance.
            lock (_obj)
            {
                if (_instance == null)
                {
                    _instance = new ColorAgent();
                }
                return _instance;
            }
        }

        public Dictionary<string, string> GetFeatureMap()
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Dictionary<string, string> map = new Dictionary<string, string>();

            GetFeatureState_Xrite(ref map);

            stopWatch.Stop();
            // ElapsedMilliseconds divided by 1000 is integer division, so the log shows whole
            // seconds rounded down: 1999 ms prints 1, and anything under a second prints 0.
            Logger.Info(string.Format("---> Color Cost Time: {0}", (stopWatch.ElapsedMilliseconds)/1000));

            return map;
        }

        public void GetFeatureState_Xrite(ref Dictionary<string, string> map)
        {
            Logger.Info("=====> Start Xrite");
            RpcClient client = new RpcClient("<caller-id>");
            Request request = new Request
            {
                Contract = "Vantage.SmartEngineColorManager",
                Command = "GetAbility"
            };

            try
            {
                string response = client.MakeRequest(request.ToJson());
                Logger.Info("Xrite: Response: " + response);
                JObject val = JObject.Parse(response);
                // A missing errorcode field makes the indexer return null, and calling ToObject on
                // it throws a NullReferenceException, which the handler below catches.
                int errorCode = val["errorcode"].ToObject<int>();
                if (errorCode != 0)
                {
                    Logger.Info(string.Format("Xrite GetAbility ErrorCode is {0}, return", errorCode));
                    return;
                }
                // A payload that is JSON null or an empty string becomes "" here and returns
                // early; a missing payload field instead makes ToString throw, which the catch
                // below handles.
                string payload = val?["payload"].ToString();
                if (string.IsNullOrEmpty(payload))
                {
                    Logger.Info("Xrite GetAbility payload is NULL");
                    return;
                }
                // The payload text is parsed again as its own JSON object, and only ability 1 goes
                // on to the state query, so 0 or 2 both stop here.
                int state_Xrite_Ablility = JObject.Parse(payload)["ability"].ToObject<int>();
                if (state_Xrite_Ablility != 1)
                {
                    Logger.Info("No Xrite Ability");
                    return;
                }

                // The same client carries the second command.
                request = new Request
                {
                    Contract = "Vantage.SmartEngineColorManager",
                    Command = "GetColorManagerState"
                };
                response = client.MakeRequest(request.ToJson());
                val = JObject.Parse(response);
                errorCode = val["errorcode"].ToObject<int>();
                if (errorCode != 0)
                {
                    Logger.Info(string.Format("GetColorManagerState ErrorCode is {0}, return", errorCode));
                    return;
                }

                payload = val?["payload"].ToString();
                if (string.IsNullOrEmpty(payload))
                {
                    Logger.Info("Xrite GetColorManagerState is NULL");
                    return;
                }


                // Unlike the ability reply, this payload is read directly as the state number
                // rather than parsed as an object, so {"errorcode":0,"payload":2} yields 2 and
                // maps to AdobeRGB.
                int curState = val["payload"].ToObject<int>();
                // States 1 through 5 write the same key with different labels; indexer assignment
                // overwrites an existing key instead of throwing.
                if (curState == 1)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Xrite"] = "sRGB";
                    Logger.Info("Xrite state: sRGB");
                }
                else if (curState == 2)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Xrite"] = "AdobeRGB";
                    Logger.Info("Xrite state: AdobeRGB");
                }
                else if (curState == 3)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Xrite"] = "P3";
                    Logger.Info("Xrite state: P3");
                }
                else if (curState == 4)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Xrite"] = "Default";
                    Logger.Info("Xrite state: Default");
                }
                else if (curState == 5)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Xrite"] = "Auto";
                    Logger.Info("Xrite state: Auto");
                }
                else
                {
                    // Values such as 0 or 6 add nothing and are only logged.
                    Logger.Info("Xrite state Error! Not in range");
                }
            }
            catch (Exception exception)
            {
                // Any failure, from the RPC call through parsing, ends the method with the map
                // left as it was.
                Logger.Info("Warning!!! Message: " + exception.Message);
                return;
            }
        }

    }
}
