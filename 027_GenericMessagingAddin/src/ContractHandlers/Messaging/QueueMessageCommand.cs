/*
 * Queues a message by forwarding the payload to the RequestResponder singleton and blocking on the
 * asynchronous result, with no cancellation.
 */
using Evritra.VantageService.Utilities.Contract;
using System;
namespace GenericMessagingAddin.ContractHandlers.Messaging
{
    public class QueueMessageCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().QueueMessageAsync(payload, progressCallback, System.Threading.CancellationToken.None).Result;
        }
    }
}
