/*
 * Triggers a message through the RequestResponder singleton's TriggerMessageAsyncEx and blocks on
 * the task's Result, with no cancellation.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.Messaging
{
    public class TriggerMessageCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().TriggerMessageAsyncEx(payload, progressCallback, System.Threading.CancellationToken.None).Result;
        }
    }
}
