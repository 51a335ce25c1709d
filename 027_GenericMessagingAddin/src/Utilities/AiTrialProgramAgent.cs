/*
 * Loads a set of trial-program messages once, from the cloud setting AITrialProgramMessages, and
 * later queues at most one of them for display. The lazily built singleton's constructor reads the
 * JSON list of name and base64 pairs and decodes each value into a Message, kept by name.
 * GetMessage and IsAiTrailMessage then search that set by message Id. HandleAiTrailMessages walks
 * the entries, skips those whose hypothesis flag is off, and skips FileAssistant when Office is
 * absent. It queues each remaining entry through RequestResponder until one succeeds. Load
 * failures are logged and swallowed, so a missing or broken setting leaves an empty set.
 */
using GenericMessagingAddin.PayloadTypes.Messaging.QueueMessageCommand;
using GenericMessagingAddin.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GenericMessagingAddin.Model;
using Newtonsoft.Json;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.CloudSettings;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.SerializeUtil;
using GenericMessagingAddin.PayloadTypes.Messaging;

namespace GenericMessagingAddin.Utilities
{
    public class AiTrialProgramAgent
    {
        /// <summary>
        /// The constructor runs on the first GetInstance call. Lazy's default thread-safe mode
        /// gives concurrent first callers the same single instance.
        /// </summary>
        private static readonly Lazy<AiTrialProgramAgent> Instance = new Lazy<AiTrialProgramAgent>(() => new AiTrialProgramAgent());
        /// <summary>
        /// Keyed by each entry's Name and filled only in the constructor. A repeated name makes Add
        /// throw, and the per-entry catch logs it, so the first entry with that name is kept.
        /// </summary>
        private readonly Dictionary<string, Message> _aiTrialMsgDict = new Dictionary<string, Message>();

        /// <summary>
        /// Matches JSON shaped as {"Msgs":[{"Name":...,"Value":...}]}.
        /// </summary>
        private class AiTrialProgramMessages : Serialization<AiTrialProgramMessages>
        {
            [JsonProperty("Msgs")]
            public Base64Message[] Base64Messages { get; private set; }
        }

        /// <summary>
        /// Value holds base64 text whose bytes are the UTF-8 JSON of one Message.
        /// </summary>
        private class Base64Message : Serialization<Base64Message>
        {
            [JsonProperty("Name")]
            public string Name { get; private set; }
            [JsonProperty("Value")] 
            public string Value { get; private set; }
        }

        private AiTrialProgramAgent()
        {
            try
            {
                // Setup is attempted only if settings are not yet loaded. If they are still null
                // afterwards, nothing loads and the set stays empty.
                if (AddinEnvironment.CloudSettings == null)
                {
                    AddinEnvironment.Setup("GenericMessagingAddin");
                }

                if (AddinEnvironment.CloudSettings != null)
                {
                    var aiTrialProgramMessagesJson = AddinEnvironment.CloudSettings["AITrialProgramMessages"];
                    if (!string.IsNullOrWhiteSpace(aiTrialProgramMessagesJson))
                    {
                        // A setting without Msgs gives a null array, so the foreach throws. The
                        // outer catch handles it and leaves the set empty.
                        var aiTrialProgramMessages = AiTrialProgramMessages.FromJson(aiTrialProgramMessagesJson).Base64Messages;
                        foreach (var aiTrialProgramMessage in aiTrialProgramMessages)
                        {
                            try
                            {
                                // The chain is base64, then bytes, then UTF-8 text, then Message.
                                // Bad base64 or bad JSON throws here and is caught per entry, so
                                // the other entries still load.
                                var message = Message.FromJson(Encoding.UTF8.GetString(Convert.FromBase64String(aiTrialProgramMessage.Value)));
                                // A parse that yields null is dropped without a log line.
                                if (null != message)
                                {
                                    _aiTrialMsgDict.Add(aiTrialProgramMessage.Name, message);
                                }
                            }
                            catch (Exception ex)
                            {
                                LogUtil.Logger.Error("decode base64 failed. index: " + aiTrialProgramMessage.Name + ",  exception: " + ex.Message);
                                continue;
                            }
                        }
                        LogUtil.Logger.Info($"Decode AI Trail Program Messages count: {_aiTrialMsgDict.Count}");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Get AI Trail Program Messages failed for exception: " + ex.Message);
            }
        }

        public static AiTrialProgramAgent GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Linear search over the decoded messages by Id. It returns null when none matches, and
        /// the first match if Ids repeat.
        /// </summary>
        public Message GetMessage(Guid msgId)
        {
            return _aiTrialMsgDict.Values.FirstOrDefault(x => x.Id == msgId);
        }

        /// <summary>
        /// Same Id test as GetMessage, returning only whether a match exists.
        /// </summary>
        public bool IsAiTrailMessage(Guid msgId)
        {
            return _aiTrialMsgDict.Values.Any(x => x.Id == msgId);
        }

        public async Task HandleAiTrailMessages()
        {
            try
            {
                if (_aiTrialMsgDict.Count == 0)
                {
                    LogUtil.Logger.Info($"No AITrialProgram message");
                    return;
                }

                foreach (var kv in _aiTrialMsgDict)
                {
                    // The flag name is the prefix plus the entry name, e.g. FileAssistant is
                    // checked as AITrialProgram_FileAssistant.
                    if (!IsHypothesisEnabled("AITrialProgram_" + kv.Key))
                    {
                        LogUtil.Logger.Info($"AITrialProgram {kv.Key} message need not popup, hypothesis is null or false");
                        continue;
                    }

                    // This extra gate applies only to the entry named exactly FileAssistant,
                    // compared case-sensitively.
                    if (kv.Key.Equals("FileAssistant") && !OfficeCheckHelper.IfOfficeInstalled())
                    {
                        LogUtil.Logger.Info($"Office is not installed, no need to show FileAssistant message");
                        continue;
                    }

                    // Only the message Id, as a string, and its Association go into the request.
                    var commandRequest = new MessageQueueRequest() { Id = kv.Value.Id.ToString(), AssociatedApp = kv.Value.Association };
                    var requestJson = commandRequest.ToJson();
                    var queueResponse = await RequestResponder.GetInstance().QueueMessageAsync(requestJson, null, System.Threading.CancellationToken.None);
                    LogUtil.Logger.Info($"handle AITrialProgram message id: {kv.Value.Id.ToString()}, Title: {kv.Value.Title}, result is {queueResponse?.ToIntentedJson()}");
                    // A null response or a nonzero ErrorCode counts as a failure, and the loop
                    // moves to the next entry.
                    if (null == queueResponse || queueResponse.ErrorCode != 0)
                    {
                        LogUtil.Logger.Error($"Failed to queue AITrialProgram message {kv.Key}, continue to process the next AI trial message. Response: {queueResponse?.ToJson()}");
                        continue;
                    }

                    // A Result other than Success also moves on. Success breaks the loop, so at
                    // most one entry is queued per call. A payload that fails to parse throws into
                    // the outer catch and ends the loop.
                    if (MessageRequestResult.FromJson(queueResponse.Payload).Result == Result.Success)
                    {
                        LogUtil.Logger.Info($"Queue AITrialProgram message {kv.Key} successfully. Skip other AI trial messages.");
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Error message: " + ex.Message);
            }
        }

        /// <summary>
        /// A missing group value is treated as "false". bool.TryParse accepts only true or false in
        /// any letter case, e.g. "True" gives true while "1" or "yes" gives false.
        /// </summary>
        private bool IsHypothesisEnabled(string name)
        {
            var strValue = DeviceFilterHelper.GetHypothesisGroup(name);
            if (strValue == null)
            {
                strValue = "false";
            }
            bool result = false;
            bool.TryParse(strValue, out result);
            return result;
        }
    }
}
