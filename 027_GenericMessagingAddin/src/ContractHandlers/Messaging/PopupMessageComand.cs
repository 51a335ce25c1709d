/*
 * Passes the caller's process ID and payload from a Request to the RequestResponder popup handler,
 * then blocks until its response is ready.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.Messaging
{
    public class PopupMessageComand
    {
        public static Response Handle(Request request, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().PopupMessageAsync(request.CallerPid, request.Payload, progressCallback).Result;
        }
    }
}
