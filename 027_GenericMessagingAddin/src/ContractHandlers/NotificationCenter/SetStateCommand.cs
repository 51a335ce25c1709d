/*
 * Sets notification-center state through a plain and an Ex entry point, each forwarding the
 * payload to the RequestResponder singleton's asynchronous setter and blocking on Result without
 * cancellation.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    public class SetStateCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().SetStateCommandAsync(payload, progressCallback, System.Threading.CancellationToken.None).Result;
        }

        public static Response HandleEx(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().SetStateCommandAsyncEx(payload, progressCallback, System.Threading.CancellationToken.None).Result;
        }
    }
}
