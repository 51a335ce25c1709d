/*
 * Reports speaker and microphone noise-cancelling settings through two RPC calls made in sequence
 * on one client: an ability query that must answer "true" before a status query is sent.
 * GetFeatureMap creates the map and passes it to the single worker. The worker writes a speaker
 * key when the status reports speaker support, and a microphone key when the mic page is enabled
 * and the reported mode is supported. Each call sits in its own try block; the first returns on
 * any failure, and the second swallows exceptions without removing keys already written.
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
    public class NoiseAgent
    {
        /// <summary>
        /// Stays null until GetInstance first runs.
        /// </summary>
        public static NoiseAgent _instance = null;
        private static readonly object _obj = new object();


        public static NoiseAgent GetInstance()
        {
            // The lock keeps concurrent first callers from each constructing an agent.
            lock (_obj)
            {
                if (_instance == null)
                {
                    _instance = new NoiseAgent();
                }
                return _instance;
            }
        }

        public Dictionary<string, string> GetFeatureMap()
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            Dictionary<string, string> map = new Dictionary<string, string>();

            GetFeatureState_SpeakerNoiseCancell_MicrophoneNoiseCancell(ref map);

            stopWatch.Stop();
            // Integer division truncates to whole seconds, so 800 ms logs 0.
            Logger.Info(string.Format("---> Noise Cost Time: {0}", (stopWatch.ElapsedMilliseconds)/1000));

            return map;
        }


        public void GetFeatureState_SpeakerNoiseCancell_MicrophoneNoiseCancell(ref Dictionary<string, string> map)
        {
            Logger.Info("=====> Start NoiseCancelled");
            RpcClient client = new RpcClient("<caller-id>");
            Request request = new Request()
            {
                Contract = "Vantage.SmartNoiseCancelledAddin",
                Command = "GetNoiseCancelledAbility"
            };
            
            // This block acts as a gate: every path except a "true" payload returns. The status
            // request below therefore runs only after errorcode 0 and payload text "true".
            try
            {
                string response = client.MakeRequest(request.ToJson());
                Logger.Info("NoiseCancelled: GetAbility Response: " + response);

                JObject response_json = JObject.Parse(response);
                Int32 errorcode = response_json["errorcode"].ToObject<Int32>();
                if (errorcode != 0)
                {
                    Logger.Info(string.Format("NoiseCancelled GetAbility ErrorCode is {0}, return", errorcode));
                    return;
                }

                string payload = response_json?["payload"].ToString();
                if (string.IsNullOrEmpty(payload))
                {
                    Logger.Info("NoiseCancelled GetAbility return payload is NULL");
                    return;
                }

                // The comparison is on the payload's text and is case-sensitive, so any other
                // text, including "TRUE", counts as out of range and returns.
                if (payload == "true")
                {
                    Logger.Info("NoiseCancelled has ability");
                }
                else if (payload == "false")
                {
                    Logger.Info("NoiseCancelled has no ability, return");
                    return;
                }
                else
                {
                    Logger.Info("NoiseCancelled Error! Not in range");
                    return;
                }

            }
            catch
            {
                Logger.Info("Waring!!! something crush happened");
                return;
            }

            // The same client is reused for the status command.
            request = new Request()
            {
                Contract = "Vantage.SmartNoiseCancelledAddin",
                Command = "GetNoiseCancelledStatus"
            };


            try
            {
                string response = client.MakeRequest(request.ToJson());
                Logger.Info("NoiseCancelled: GetStatus Response: " + response);

                // The errorcode of this reply is not read; only a non-empty payload is required
                // before the status fields are parsed.
                JObject response_json = JObject.Parse(response);
                string payload = response_json?["payload"].ToString();
                if (string.IsNullOrEmpty(payload))
                {
                    Logger.Info("NoiseCancelled GetStatus return payload is NULL");
                    return;
                }

                // Speaker Noise
                JObject payload_json = JObject.Parse(payload);
                // Both speaker fields are read before the support check, so a missing
                // SpeakerStatus throws even when speaker support is false, and the catch below
                // then skips the microphone part as well.
                bool IsSupportSpeaker = payload_json["IsSupportSpeaker"].ToObject<bool>();
                bool state_SpeakerState = payload_json["SpeakerStatus"].ToObject<bool>();
                // The speaker key is written only when support is reported: SpeakerStatus true
                // gives On and false gives Off.
                bool UI_open = IsSupportSpeaker;
                if (UI_open)
                {
                    if (state_SpeakerState == true)
                    {
                        map["Features.HardwareSettings.Sound.SpeakerNoiseCancelling"] = "On";
                        Logger.Info("Noise Cancelled state: ON");
                    }
                    else if (state_SpeakerState == false)
                    {
                        map["Features.HardwareSettings.Sound.SpeakerNoiseCancelling"] = "Off";
                        Logger.Info("Noise Cancelled state: OFF");
                    }
                }
                else
                {
                    Logger.Info("Speaker NoiseCancelled UI is hiden, so do not report");
                }

                // Mic Noise
                bool IsMicPageEnable = payload_json["MicPageEnable"].ToObject<bool>();
                bool IsSupportVoiceIdMode = payload_json["IsSupportVoiceIdMode"].ToObject<bool>();
                bool IsSupportSharedMode = payload_json["IsSupportSharedMode"].ToObject<bool>();
                bool IsSupportSpacialMode = payload_json["IsSupportSpacialMode"].ToObject<bool>();
                int state_MicroState = payload_json["MicrophoneStatus"].ToObject<Int32>();
                // All five microphone fields are already read at this point, so a missing one
                // throws into the catch below, yet any speaker key written above stays in the map.
                // A disabled mic page returns without a microphone key.
                if (!IsMicPageEnable)
                {
                    Logger.Info("MicroPhone NoiseCancelled UI is hidden, so do not report ");
                    return;
                }

                // Modes 0 (Off) and 2 (Normal) are reported unconditionally. Modes 1, 3 and 4 need
                // shared, spacial and voice-id support respectively, so MicrophoneStatus 3 with
                // IsSupportSpacialMode false only logs.
                if (state_MicroState == 0)
                {
                    map["Features.HardwareSettings.Sound.MicrophoneNoiseCancelling"] = "Off";
                    Logger.Info("MicroPhone NoiseCancelled state: OFF ");
                }
                else if (state_MicroState == 1)
                {
                    if (IsSupportSharedMode)
                    {
                        map["Features.HardwareSettings.Sound.MicrophoneNoiseCancelling"] = "MultipleVoices";
                        Logger.Info("MicroPhone NoiseCancelled state: Multiplevoices");
                    }
                    else
                    {
                        Logger.Info("MicroPhone NoiseCancelled state: Multiplevoices, while UI not show ");
                    }
                }
                else if (state_MicroState == 2)
                {
                    map["Features.HardwareSettings.Sound.MicrophoneNoiseCancelling"] = "Normal";
                    Logger.Info("MicroPhone NoiseCancelled state: Normal");
                }
                else if (state_MicroState == 3)
                {
                    if (IsSupportSpacialMode)
                    {
                        map["Features.HardwareSettings.Sound.MicrophoneNoiseCancelling"] = "VoiceRecognition";
                        Logger.Info("MicroPhone NoiseCancelled state: Voicerecogntion");
                    }
                    else
                    {
                        Logger.Info("MicroPhone NoiseCancelled state: Voicerecogntion, while UI not show ");
                    }
                }
                else if (state_MicroState == 4)
                {
                    if (IsSupportVoiceIdMode)
                    {
                        map["Features.HardwareSettings.Sound.MicrophoneNoiseCancelling"] = "OnlyMyVoice";
                        Logger.Info("MicroPhone NoiseCancelled state: Onlymyvoice");
                    }
                    else
                    {
                        Logger.Info("MicroPhone NoiseCancelled state: Onlymyvoice, while UI not show ");
                    }
                }
                else
                {
                    Logger.Info("NoiseCancelled GetMicState Error! Not in range");
                }

            }

            catch
            {
                // Any exception in the status phase is logged without its message, and the method
                // ends with whatever keys were already added.
                Logger.Info("ERROR!!! NoiseCancelled crush!!!");
            }
        }
    }
}
