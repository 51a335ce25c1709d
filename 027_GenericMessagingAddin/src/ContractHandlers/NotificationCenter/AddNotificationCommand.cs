/*
 * Handles the Add-Notification command by passing the raw payload and optional progress callback
 * straight to the shared RequestResponder, with no cancellation token.
 */
namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    using System;
    using Evritra.VantageService.Utilities.Contract;
    using System.Threading;

    public class AddNotificationCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().AddNotification(payload, progressCallback, CancellationToken.None);
        }
    }
}
