using System;
using Evritra.VantageService.Utilities.Contract;
using IdeaKBDManagerAddin.Entry.Agents;
using IdeaKBDManagerAddin.Entry.PayloadTypes.UserDefinedKey;

namespace IdeaKBDManagerAddin.Entry.ContractHandlers
{
    /// <summary>
    /// Contract SystemUtilities.IdeaKBDManager.UserDefinedKey over UserDefinedKeyAgent: Get
    /// answers the stored settings; Set stores actions and parameters (a launch action opens the
    /// file dialog or the app picker); ActionChange switches the action only. A set the agent
    /// refuses answers ErrorCode 1.
    /// </summary>
    public static class UserDefinedKeyResponder
    {
        public static Response HandleCommand(Request request, Action<Response> progressCallback = null)
        {
            var agent = UserDefinedKeyAgent.Instance;
            bool result;
            switch (request.Command)
            {
                case "Get-UserDefinedKey":
                    return new Response() { Type = ResponseType.Result, Payload = agent.GetUserDefinedKeyPayload().ToJson() };
                case "Set-UserDefinedKey":
                    result = agent.SetUserDefinedKeyPayload(UserDefinedKeyRequestPayload.FromJson(request.Payload));
                    break;
                default:
                    result = agent.SetUserDefinedKeyActionChangePayload(UserDefinedKeyRequestPayload.FromJson(request.Payload));
                    break;
            }

            return new Response() { Type = ResponseType.Result, ErrorCode = result ? 0 : 1, Payload = result.ToString().ToLowerInvariant() };
        }
    }
}
