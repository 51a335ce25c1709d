/*
 * Two synchronous entry points for reading notifications, each forwarding the raw payload to the
 * RequestResponder singleton: Handle calls GetNotification and HandleEx calls GetNotificationEx,
 * neither with a usable cancellation token.
 */
using System;
using Evritra.VantageService.Utilities.Contract;

namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    public class GetNotificationCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().GetNotification(payload, progressCallback, System.Threading.CancellationToken.None);
        }


        public static Response HandleEx(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().GetNotificationEx(payload, progressCallback, System.Threading.CancellationToken.None);
        }
    }
}
