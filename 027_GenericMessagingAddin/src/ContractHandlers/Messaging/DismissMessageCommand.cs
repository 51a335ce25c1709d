/*
 * Routes a dismiss-message payload to the shared RequestResponder singleton and returns its
 * response directly, with no cancellation.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.Messaging
{
    public class DismissMessageCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().DismissMessage(payload, progressCallback, System.Threading.CancellationToken.None);
        }
    }
}
