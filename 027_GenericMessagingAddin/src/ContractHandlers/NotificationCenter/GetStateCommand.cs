/*
 * Two entry points for reading notification-center state: Handle calls the RequestResponder
 * singleton's GetStateCommand and HandleEx calls GetStateCommandEx, both synchronously and without
 * cancellation.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    public class GetStateCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().GetStateCommand(payload, progressCallback, System.Threading.CancellationToken.None);
        }

        public static Response HandleEx(string payload, Action<Response> progressCallback = null)
        {
            return RequestResponder.GetInstance().GetStateCommandEx(payload, progressCallback, System.Threading.CancellationToken.None);
        }
    }
}
