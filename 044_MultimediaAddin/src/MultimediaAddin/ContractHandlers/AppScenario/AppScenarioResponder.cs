/*
 * Serves the two contract commands for the audio feature by calling AppScenarioAgent and answering
 * with a serialized ScenarioProfile. Any other command gets ErrorCode 404, "CommandNotSupported"
 * and an empty payload.
 */
using System;
using System.Collections.Generic;

using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Evritra.Modern.Contracts.AppScenario;
using Newtonsoft.Json;

namespace MultimediaAddin.ContractHandlers.AppScenario
{
    public class AppScenarioResponder
    {
        public static Response HandleCommand(Request request, Action<Response> reportProgress)
        {
            Response response = new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Succeed",
                Payload = string.Empty,
                Type = ResponseType.Action
            };

            switch (request.Command)
            {
                case "Get-FeatureStatus":
                    response.Payload = GetFeatureStatus();
                    break;
                case "Set-FeatureStatus":
                    response.Payload = SetFeatureStatus(request.Payload);
                    break;
                default:
                    response.ErrorCode = 404;
                    response.ErrorDesc = "CommandNotSupported";
                    break;
            }

            return response;
        }

        /// <summary>
        /// The list holds one "Audio" entry unless the agent reports "NotSupport", in which case it
        /// is empty; a null status still differs from "NotSupport" and is added with a null Switch.
        /// Exceptions are logged and the profile is still serialized.
        /// </summary>
        internal static string GetFeatureStatus()
        {
            var scenario = new ScenarioProfile();
            try
            {
                scenario.FeatureStatusList = new List<FeatureStatus>();
                string entertainment = AppScenarioAgent.GetEntertainmentStatus();
                if (string.Compare(entertainment, "NotSupport") != 0)
                {
                    scenario.FeatureStatusList.Add(new FeatureStatus { Name = "Audio", Switch = entertainment });
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(ex.Message);
            }
            return JsonConvert.SerializeObject(scenario);
        }

        /// <summary>
        /// Only the first list entry is read, and only a Name of exactly "Audio" acts. The reply is
        /// always an empty profile. Invalid JSON or an empty or missing list throws here and is not
        /// caught by HandleCommand.
        /// </summary>
        internal static string SetFeatureStatus(string payload)
        {
            ScenarioProfile response = new ScenarioProfile();
            ScenarioProfile status = JsonConvert.DeserializeObject<ScenarioProfile>(payload);

            // only one feature: audio
            if (status.FeatureStatusList[0].Name == "Audio")
            {
                AppScenarioAgent.SetEntertainmentStatus(status.FeatureStatusList[0].Switch);
            }

            return JsonConvert.SerializeObject(response);
        }
    }
}
