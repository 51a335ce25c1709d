/*
 * Handles the Add-CMSNotification command by forwarding the raw payload to the shared
 * RequestResponder and blocking on its asynchronous result, with no cancellation.
 */
namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    using System;
    using Evritra.VantageService.Utilities.Contract;
    using System.Threading;

    public class AddCMSNotificationCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().AddCMSNotificationAsync(payload, progressCallback, CancellationToken.None).Result;
        }
    }
}
