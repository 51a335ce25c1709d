using System;
using System.Collections.Generic;
using Evritra.VantageService.Utilities.Contract;
using LogUtil = Evritra.VantageService.Utilities.LogUtil;
using SEHeartBeatAddin.ContractHandlers;

namespace SEHeartBeatAddin.Entry.Dispatcher
{
    /// <summary>
    /// Handling the command using contract principle
    /// </summary>
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    /// <summary>
    /// This is the handler which with the highest priority, more importantly, all the arguments (except the auto-generated ones) should be passed through this approach
    /// </summary>
    /// <param name="payload"></param>
    /// <param name="progressCallback"></param>
    /// <returns></returns>
    public delegate Response CommandHandler(Request payload, Action<Response> progressCallback = null);

    /// <summary>
    /// Routes requests by contract, then by command. Unknown pairs get a 404 response rather than
    /// an exception.
    /// </summary>
    public static class RequestDispatcher
    {

        /// <summary>
        /// Arguments are not limited, BUT we assume json is passed to the end
        /// </summary>
        /// <param name="req"></param>
        /// <param name="progressCallback"></param>
        /// <returns></returns>
        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            try{
            // Both lookups must match; a null Contract throws from ContainsKey and is caught
            // below.
            if (ContractHandlerMap.ContainsKey(req.Contract) && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
            {
                return ContractHandlerMap[req.Contract][req.Command](req, progressCallback);
            }
            else
            {
                return new Response() { ErrorDesc = req.Contract+ "-"+ req.Command + " is not supported", ErrorCode = 404, Type = ResponseType.Json };
            }
            }
            catch (Exception e)
            {
                // Any handler exception becomes an error response carrying the HResult, so no
                // exception escapes to the host.
                return new Response() { ErrorCode = e.HResult, ErrorDesc = e.Message };
            }

        }

        /// <summary>
        /// Only one command is registered. New commands need an entry under their contract name,
        /// and the names must match the request strings exactly.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap = new Dictionary<string, Dictionary<string, CommandHandler>>
        {
            { ContractConstants.ContractName,new Dictionary<string,CommandHandler> {
                { ContractConstants.GetSEHeartBeatMetrics, SEHeartBeatAddinResponder.GetSEHeartBeatMetricsCommand},
            } }
        };
    }

#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
}
