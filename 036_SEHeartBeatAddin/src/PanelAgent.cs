/*
 * Gathers two display feature states for the heartbeat map by querying other service contracts
 * through RpcClient. GetFeatureMap runs the Tcon lookup and then the attention lookup one after
 * the other, and each writes at most one key into the same dictionary. A feature that is
 * unsupported, fails or returns an unknown value is left out rather than reported. GetInstance
 * hands out one shared instance, which holds no state of its own; each lookup builds its own
 * client.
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
    public class PanelAgent
    {
        /// <summary>
        /// Created lazily by GetInstance while the lock is held.
        /// </summary>
        public static PanelAgent _instance = null;
        // Lock synchronization object
        private static readonly object _obj = new object();

        /// <summary>
        /// Takes the lock on every call, not only the first, so the null check and the creation
        /// cannot race between threads.
        /// </summary>
        public static PanelAgent GetInstance()
        {
            lock (_obj)
            {
                if (_instance == null)
                {
                    _instance = new PanelAgent();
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
            GetFeatureState_Tcon(ref map);
            GetFeatureState_Attention(ref map);
            stopwatch.Stop();
            // Whole seconds by integer division: 1,800 ms logs as 1.
            LogUtil.Logger.Info($"---> Panel Cost Time: {stopwatch.ElapsedMilliseconds/1000}");
            return map;
        }


        /// <summary>
        /// Fetches the contrast state.
        /// </summary>
        /// <param name="map">A dictionary containing feature names as keys and their states as values.</param>
        public void GetFeatureState_Tcon(ref Dictionary<string, string> map)
        {
            LogUtil.Logger.Info("=====> Start Tcon");
            // The endpoint identifier is passed exactly as given; the attention lookup builds a
            // second client with the same string.
            RpcClient rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
            Evritra.VantageService.Utilities.Contract.Request req = new Evritra.VantageService.Utilities.Contract.Request()
            {
                Contract = "Vantage.SmartEngineTconColor",
                Command = "GetAbility",
            };

            // Any exception is caught here, so a missing "errorcode" or "payload" field, or
            // malformed JSON, only ends this step.
            try
            {
                // Two calls run in sequence: ability must come back as 1 before the color state is
                // requested. A device without the feature costs one round trip and adds no key.
                string response = rpcClient.MakeRequest(req.ToJson());
                LogUtil.Logger.Info("Tcon GetAbility Response: " + response);

                JObject rpcResult = JObject.Parse(response);
                // Any nonzero error code ends the step with the map unchanged.
                int errCode = rpcResult["errorcode"].ToObject<int>();
                if (errCode != 0)
                {
                    LogUtil.Logger.Info($"Tcon GetAbility ErrorCode is {errCode}, return");
                    return;
                }

                // Check Payload
                string payLoad = rpcResult["payload"].ToString();
                if (string.IsNullOrEmpty(payLoad))
                {
                    LogUtil.Logger.Info("Tcon Payload is NULL, return");
                    return;
                }

                // Check ablity
                int ablity = JObject.Parse(payLoad)["ability"].ToObject<int>();
                if (ablity != 1)
                {
                    LogUtil.Logger.Info("No Tcon Ability");
                    return;
                }

                // Get Response
                req = new Evritra.VantageService.Utilities.Contract.Request()
                {
                    Contract = "Vantage.SmartEngineTconColor",
                    Command = "GetColorManagerState",
                };

                response = rpcClient.MakeRequest(req.ToJson());
                LogUtil.Logger.Info("Tcon GetColorManagerState Response: " + response);
                rpcResult = JObject.Parse(response);

                errCode = rpcResult["errorcode"].ToObject<int>();
                if (errCode != 0)
                {
                    LogUtil.Logger.Info($"Get ColorManagerState ErrorCode is {errCode}, return");
                    return;
                }


                payLoad = rpcResult["payload"].ToString();
                if (string.IsNullOrEmpty(payLoad))
                {
                    LogUtil.Logger.Info("Tcon GetColorManagerState Payload is NULL");
                    return;
                }

                // Maps the numeric state to a label: 1 is sRGB, 2 is AdobeRGB, 3 is P3 and 5 is
                // Auto. Any other value, 4 included, leaves the key unset and is only logged.
                int status = rpcResult["payload"].ToObject<int>();
                if (status == 1)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Tcon"] = "sRGB";
                    LogUtil.Logger.Info("Tcon state: sRGB");
                }
                else if (status == 2)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Tcon"] = "AdobeRGB";
                    LogUtil.Logger.Info("Tcon state: AdobeRGB");
                }
                else if (status == 3)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Tcon"] = "P3";
                    LogUtil.Logger.Info("Tcon state: P3");
                }
                else if (status == 5)
                {
                    map["Features.HardwareSettings.Display.Colormanagement.Tcon"] = "Auto";
                    LogUtil.Logger.Info("Tcon state: Auto");
                }
                else
                {
                    LogUtil.Logger.Info("Tcon state Error! Not in Range");
                }
            }
            catch (Exception e)
            {
                // Logged at info level and not rethrown, so GetFeatureMap still goes on to the
                // attention lookup and returns whatever the map holds.
                LogUtil.Logger.Info("Warning !!! Message: " + e.Message);
            }

        }



        /// <summary>
        /// Fetches the attention state.
        /// </summary>
        /// <param name="map">
        /// A dictionary containing feature names as keys and their states as values.
        /// </param>
        public void GetFeatureState_Attention(ref Dictionary<string, string> map)
        {
            LogUtil.Logger.Info("=====> Start Attention");
            // Unlike Tcon there is a single call with no separate ability request; a status of 0
            // in the payload stands for lack of ability.
            RpcClient rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
            Evritra.VantageService.Utilities.Contract.Request req = new Evritra.VantageService.Utilities.Contract.Request()
            {
                Contract = "Vantage.SmartAttention",
                Command = "Get-Attention",
            };
            // Any exception is caught, so a JSON parse error or a missing field ends only this
            // step.
            try
            {
                string response = rpcClient.MakeRequest(req.ToJson());
                JObject rpcResult = JObject.Parse(response);
                LogUtil.Logger.Info("Attention Response: " + response);

                int errCode = rpcResult["errorcode"].ToObject<int>();
                if (errCode != 0)
                {
                    LogUtil.Logger.Info($"Get Attention ErrorCode is {errCode}, return");
                    return;
                }

                string payLoad = rpcResult["payload"].ToString();
                if (string.IsNullOrEmpty(payLoad))
                {
                    LogUtil.Logger.Info("Attention payload is null, return");
                    return;
                }

                // Status is compared as text, and ToString gives the same digits for a JSON string
                // or number, so either form matches. Status 0 adds no key, and values other than
                // 0, 1 and 2 are only logged.
                string status = JObject.Parse(payLoad)["status"].ToString();
                if (status == "0")
                {
                    LogUtil.Logger.Info("No Attention Ability");
                }
                else if (status == "1")
                {
                    map["Features.HardwareSettings.Display.AdaptiveDimming"] = "Off";
                    LogUtil.Logger.Info("Attention state: Off");
                }
                else if (status == "2")
                {
                    map["Features.HardwareSettings.Display.AdaptiveDimming"] = "On";
                    LogUtil.Logger.Info("Attention state: On");
                }
                else
                {
                    LogUtil.Logger.Info("Attention Error! Not in range");
                }
            }
            catch (Exception e)
            {
                // Swallowed here as well, so an exception inside the try does not reach
                // GetFeatureMap and that agent's task still returns its map.
                LogUtil.Logger.Info("Warning!!! Message: " + e.Message);
            }
        }





    }
}
