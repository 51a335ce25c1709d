/*
 * Routes toast-notification protocol activations to an out-of-process messaging plugin over RPC. A
 * lazily created singleton checks the activation, takes the URI query, wraps it in a contract and
 * command envelope and sends it as a blocking request, reporting success as a bool. Failures at
 * any step are logged at Info level and become false rather than propagating.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Windows.ApplicationModel.Activation;
using Evritra.VantageService.Utilities;

namespace GarneVel.Protocol.GenericTaskHandler
{
    public sealed class GenericMessageHandler
    {
        private const string NotificationInvokedContractName = "SystemManagement.Messaging";
        private const string NotificationInvocationCommandName = "Forward-MessageInvocation";

        private GenericMessageHandler() { }

        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe initialization, so concurrent GetInstance calls
        /// share one object.
        /// </summary>
        private static readonly Lazy<GenericMessageHandler> Instance = new Lazy<GenericMessageHandler>(
            () => new GenericMessageHandler());

        public static GenericMessageHandler GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Returns false for null args, non-protocol activations, blank queries or queries lacking
        /// notificationId, all without contacting the plugin.
        /// </summary>
        public bool HandleForegroundRequest(VantageActivationArgs activatedArgs)
        {
            bool response = false;

            try
            {              
                var queryParams = string.Empty;

                // Notification Id check is used for specific filter for toast notifications.
                // Reason: Same URI protocol used for other features including Smart DIM's IdeaAi feature
                // So, this filter allows us to have finer control for which requests should be processed by this module and which to ignore.

                if (activatedArgs != null
                    && activatedArgs.Kind == ActivationKind.Protocol
                    && activatedArgs.Uri?.Query is { } query
                    && !string.IsNullOrWhiteSpace(query)
                    && query.Contains("notificationId", StringComparison.OrdinalIgnoreCase))
                {
                    // Uri.Query keeps its leading '?', so for a query of notificationId=7&x=1 the
                    // forwarded argument is "?notificationId=7&x=1".
                    queryParams = query;
                }

                if (!string.IsNullOrEmpty(queryParams))
                {
                    response = ForwardToGenericMessaging(queryParams);
                }
            }
            catch (Exception exception)
            {
                LogUtil.Logger.Info("Exception while HandleForegroundRequest. Message: " + exception.Message);
            }

            return response;
        }

        public bool ForwardToGenericMessaging(string argument)
        {
            bool isSuccessful = false;

            try
            {
                var preparedJson = PrepareNotificationInvokedRequest(argument);

                // A new client is constructed for every forward with this fixed identifier.
                var rpcClient = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");

                // Null for the 2nd and 3rd arguments as no handling for progress and heartbeat are required
                string pluginAck = rpcClient.MakeRequest(preparedJson, null, null);

                // Any non-blank reply counts as success; its content is only logged.
                if (!string.IsNullOrWhiteSpace(pluginAck))
                {
                    isSuccessful = true;
                }

                LogUtil.Logger.Info("SendGenericMessagingPluginRequest response: " + pluginAck);
            }
            catch (Exception exception)
            {
                LogUtil.Logger.Info($"GenericMessageHandler: Exception while making plugin request. Type: {exception.GetType().FullName}, Message: {exception.Message}, Arg: {argument}");
            }

            return isSuccessful;
        }

        /// <summary>
        /// Builds the inner payload with single quotes, then serializes it as a string inside the
        /// outer object. For the argument ?notificationId=7 the result is
        /// {"contract":"SystemManagement.Messaging","command":"Forward-MessageInvocation","payload":"{'arguments':'?notificationId=7'}"},
        /// so payload stays a string whose quotes need no escaping.
        /// </summary>
        private static string PrepareNotificationInvokedRequest(string argument)
        {
            string payload;
            using (var stringWriter = new StringWriter())
            {
                using (var writer = new JsonTextWriter(stringWriter) { QuoteChar = '\'' })
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("arguments");
                    writer.WriteValue(argument);
                    writer.WriteEndObject();
                }
                payload = stringWriter.ToString();
            }

            return JsonConvert.SerializeObject(new
            {
                contract = NotificationInvokedContractName,
                command = NotificationInvocationCommandName,
                payload
            });
        }
    }
}
