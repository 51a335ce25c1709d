/*
 * Gets one notification by forwarding the payload to the RequestResponder singleton's synchronous
 * GetSingleNotification, without cancellation.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{

    public class GetSingleNotificationCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().GetSingleNotification(payload, progressCallback, System.Threading.CancellationToken.None);
        }
    }
}
