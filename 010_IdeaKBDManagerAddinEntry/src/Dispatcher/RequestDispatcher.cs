using System;
using System.Collections.Generic;
using Evritra.VantageService.Utilities.Contract;
using IdeaKBDManagerAddin.Entry.ContractHandlers;

namespace IdeaKBDManagerAddin.Entry.Dispatcher
{
    /// <summary>
    /// Routes each contract and command to its handler; an unknown pair gets 404 and an exception
    /// its HResult.
    /// </summary>
    public static class RequestDispatcher
    {
        public delegate Response CommandHandler(Request request, Action<Response> progressCallback = null);

        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap = new Dictionary<string, Dictionary<string, CommandHandler>>()
        {
            {
                "SystemUtilities.IdeaKBDManager.UserDefinedKey", new Dictionary<string, CommandHandler>() {
                    { "Get-UserDefinedKey", new CommandHandler(UserDefinedKeyResponder.HandleCommand) },
                    { "Set-UserDefinedKey", new CommandHandler(UserDefinedKeyResponder.HandleCommand) },
                    { "Set-UserDefinedKeyActionChange", new CommandHandler(UserDefinedKeyResponder.HandleCommand) } }
            },
        };

        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                if (ContractHandlerMap.ContainsKey(req.Contract) && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    return ContractHandlerMap[req.Contract][req.Command](req, progressCallback);
                }

                return new Response() { ErrorDesc = req.Contract + "-" + req.Command + " is not supported", ErrorCode = 404, Type = ResponseType.Error };
            }
            catch (Exception ex)
            {
                return new Response() { ErrorCode = ex.HResult, ErrorDesc = ex.Message };
            }
        }
    }
}
