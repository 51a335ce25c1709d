/*
 * Fetches messaging preferences for a payload through the RequestResponder singleton and blocks on
 * the asynchronous call; because the token is None, the wait cannot be cancelled.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.Messaging
{
    public class GetMessagingPreferenceCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            var ret = RequestResponder.GetInstance().GetMessagingPreferenceAsync(payload, progressCallback, System.Threading.CancellationToken.None).Result;
            return ret;
        }
    }
}
