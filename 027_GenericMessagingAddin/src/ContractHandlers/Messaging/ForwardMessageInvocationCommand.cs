/*
 * Hands a notification-invoked payload to the RequestResponder singleton and blocks on the
 * asynchronous call through .Result, so the caller's thread waits for completion.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.Messaging
{
    public class ForwardMessageInvocationCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().NotificationInvokedAsync(payload, progressCallback, System.Threading.CancellationToken.None).Result;
        }
    }
}
