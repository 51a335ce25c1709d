/*
 * Routes each request to a handler found first by contract and then by command in one shared
 * static map. The map starts empty, so handlers must be registered before requests arrive.
 */
using Evritra.VantageService.Utilities.Contract;
using System;
using System.Collections.Generic;

namespace ThinkIntelligentSensingPackageAddin.Entry
{

    public static class RequestDispatcher
    {
        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap = new Dictionary<string, Dictionary<string, CommandHandler>>();

        public delegate Response CommandHandler(string payload, Action<Response> progressCallback = null);

        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                // Both lookups must succeed, so a known contract with an unknown command also
                // falls through to the 404 reply.
                if (ContractHandlerMap.ContainsKey(req.Contract) && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    return ContractHandlerMap[req.Contract][req.Command].Invoke(req.Payload, progressCallback);
                }

                return new Response
                {
                    ErrorDesc = req.Contract + "-" + req.Command + " is not supported",
                    ErrorCode = 404,
                    Type = ResponseType.ACK
                };
            }
            catch (Exception e)
            {
                // Any exception from the lookup or the handler becomes a Response carrying its
                // HResult and message, with no Type set.
                return new Response
                {
                    ErrorCode = e.HResult,
                    ErrorDesc = e.Message
                };
            }

        }

    }
}
