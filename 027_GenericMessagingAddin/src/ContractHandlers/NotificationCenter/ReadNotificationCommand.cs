/*
 * Forwards read-notification payloads to the RequestResponder singleton: Handle calls the
 * synchronous ReadNotification, while HandleEx calls ReadNotificationAsyncEx and blocks on its
 * Result. Neither passes a usable cancellation token.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    public class ReadNotificationCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().ReadNotification(payload, progressCallback, System.Threading.CancellationToken.None);
        }


        public static Response HandleEx(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().ReadNotificationAsyncEx(payload, progressCallback, System.Threading.CancellationToken.None).Result;
        }
    }
}
