/*
 * Handles both delete commands by forwarding the raw payload to the shared RequestResponder
 * without cancellation. Handle calls the synchronous delete, while HandleEx blocks on the result
 * of the extended asynchronous delete.
 */
namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    using System;
    using Evritra.VantageService.Utilities.Contract;
    using System.Threading;

    public class DeleteNotificationCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().DeleteNotification(payload, progressCallback, CancellationToken.None);
        }

        public static Response HandleEx(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().DeleteNotificationAsyncEx(payload, progressCallback, CancellationToken.None).Result;
        }
    }
}
