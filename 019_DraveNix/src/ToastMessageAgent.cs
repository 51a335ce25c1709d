/*
 * Queues a toast message by sending a request through RpcClient to the messaging contract, naming
 * the message id, the requesting component and a fixed associated app. The request and the raw
 * reply are logged as indented JSON, and RPC failures are logged as warnings rather than thrown.
 */
using GarneVel;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.Contract.Messaging;

namespace DraveNix
{
    public class ToastMessageAgent
    {
        private const string ContractName = @"SystemManagement.Messaging";
        private const string CommandName = @"Queue-Message";
        private const string AssociatedApp = @"E046963F.EvritraCompanion_k1h2ywk1493x8";

        public static void ShowToast(string requestComponent, string msgId)
        {
            var messageQueueRequest = new MessageQueueRequest
            {
                Id = msgId,
                AssociatedApp = AssociatedApp,
                RequestingComponent = requestComponent,
            };

            // Logged before sending, so the request appears in the log even if the call fails.
            LogUtil.Logger.Info("Build message request：\n" + messageQueueRequest.ToIntentedJson());

            var request = new Request
            {
                Contract = ContractName,
                Command = CommandName,
                Payload = messageQueueRequest.ToJson()
            };

            try
            {
                var svcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                // The reply is only logged; the caller gets no indication of whether the message
                // was queued.
                string rawResponse = svcClient.MakeRequest(request.ToJson());

                LogUtil.Logger.Info("Get message response：\n"+ rawResponse.ToIntentedJson());

            }
            catch (System.Exception e)
            {
                LogUtil.Logger.Warn("Exception while invoking expired toast message, " + e.Message);
            }

        }

    }
}
