using System;
using GarneVel;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;

namespace Evritra.VantageService.Utilities.Messaging
{
    public interface IRpcClientWrapper
    {
        Response SendRequest(string contract, string command, string payload);
    }

    /// <summary>
    /// Sends one contract request to the service's RPC endpoint. When the service cannot be
    /// reached the error comes back as the Response's ErrorCode/ErrorDesc.
    /// </summary>
    public class RpcClientWrapper : IRpcClientWrapper
    {
        public const string ServiceEndpoint = "8EEFA2E8-D033-4A08-A484-139C0B09371D";

        private readonly string _endpoint;

        public RpcClientWrapper(string endpoint = ServiceEndpoint)
        {
            _endpoint = endpoint;
        }

        public Response SendRequest(string contract, string command, string payload)
        {
            var request = new Request { Contract = contract, Command = command, Payload = payload };
            try
            {
                return Response.FromJson(new RpcClient(_endpoint).MakeRequest(request.ToJson()));
            }
            catch (Exception e)
            {
                Logger.Warn($"{contract}/{command} to {_endpoint} failed: {e.Message}");
                return new Response { ErrorCode = e.HResult, ErrorDesc = e.Message, Type = ResponseType.Response };
            }
        }
    }

    public static class MessagingHelper
    {
        /// <summary>
        /// Queues the message with this id for the app through the messaging addin's
        /// SystemManagement.Messaging/Queue-Message; true when it answered without error.
        /// </summary>
        public static bool QueueMessage(string id, string requestingComponent, string associatedApp)
        {
            var payload = new Contract.Messaging.MessageQueueRequest
            {
                Id = id,
                AssociatedApp = associatedApp,
                RequestingComponent = requestingComponent,
            };
            return new RpcClientWrapper().SendRequest("SystemManagement.Messaging", "Queue-Message", payload.ToJson()).ErrorCode == 0;
        }
    }
}
