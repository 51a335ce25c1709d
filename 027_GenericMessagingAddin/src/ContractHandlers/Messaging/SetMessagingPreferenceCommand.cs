/*
 * Stores messaging preferences by passing the payload to the RequestResponder singleton's
 * asynchronous setter, then blocking on .Result without any cancellation token.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.Messaging
{
    public class SetMessagingPreferenceCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().SetMessagingPreferenceAsync(payload, progressCallback, System.Threading.CancellationToken.None).Result;
        }
    }
}
