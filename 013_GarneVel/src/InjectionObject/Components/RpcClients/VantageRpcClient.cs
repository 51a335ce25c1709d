/*
 * Runs one script-issued RPC request per client instance off the calling thread and reports back
 * through script callbacks. The wrapper rewrites the request JSON and hands it to a new
 * VantageRpcClient, returning that instance so script can call Cancel on it. MakeRequestAsync
 * queues the work to the thread pool and passes a progress relay and a cancel check to the shared
 * RpcClient. It then calls the success or error callback and sends a timing metric.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using RpcCommon = GarneVel.RpcCommon;
using Evritra.VantageService.Utilities;
using Features.Metrics.Helper;
using GarneVel.Features.Metrics;
using GarneVel.Utilities;
using GarneVel.Utilities.COM;

using MetricEventCreator = GarneVel.Features.Metrics.MetricEventCreator;
namespace GarneVel.InjectionObject.Components.RpcClients
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public sealed class VantageRpcClient
    {
        /// <summary>
        /// Static, so every client instance sends through one RpcClient.
        /// </summary>
        private static readonly GarneVel.RpcClient RpcClient = new GarneVel.RpcClient("<RPC_SECRET_KEY>");

        /// <summary>
        /// Sends the request to the service on a worker thread.
        /// </summary>
        /// <param name="request">The request string.</param>
        /// <param name="successCallback">Js callback handler to be triggered when response says successfull.</param>
        /// <param name="errorCallback">Js callback handler to be triggered when response says error.</param>
        /// <param name="progressCallback">Js callback handler to be triggered when progress updates.</param>
        public void MakeRequestAsync(string request, object successCallback, object errorCallback, object progressCallback)
        {
            // Both are captured by the worker lambda; errorMsg stays empty on success, so the
            // metric gets an empty error.
            var response = string.Empty;
            var errorMsg = string.Empty;

            // The guard is per instance, and the wrapper makes a new instance for each request, so
            // only a second call on the same instance reaches this branch.
            if (_taskRunning)
            {
                COMHelper.InvokeJsCallBack(errorCallback, new object[] { errorMsg = "TaskRunning" });

                // The rejected call is still measured: elapsed time 0, no response, error
                // "TaskRunning".
                var contractPerformanceEvent = MetricEventCreator.ContractPerformanceMetricsCreator.CreateEvent(request, 0, null, errorMsg);
                if (contractPerformanceEvent == null)
                {
                    return;
                }

                DeliveryHelper.SendWithGTA(contractPerformanceEvent);
                return;
            }

            var timer = new System.Diagnostics.Stopwatch();
            timer.Start();

            // Set before queueing so a second call on this instance is turned away at once;
            // _cancel is cleared so an earlier Cancel does not stop this request.
            _taskRunning = true;
            _cancel = false;

            ThreadPool.QueueUserWorkItem(
                context => {
                    try
                    {
                        response = RpcClient.MakeRequest(
                            request,
                            progressCallbackData => 
                            {
                                // exit process
                                if (VantageApplication.IsShuttingDown || _cancel)
                                {
                                    return RpcCommon.RpcCallbackResult.Cancel;
                                }

                                // forward to the page, a non-zero result means cancel
                                var result = COMHelper.InvokeJsCallBack(progressCallback, new object[] { progressCallbackData });
                                if (result != 0)
                                {
                                    return RpcCommon.RpcCallbackResult.Cancel;
                                }

                                return RpcCommon.RpcCallbackResult.OK;
                            },
                            () =>
                            {
                                if (VantageApplication.IsShuttingDown)
                                {
                                    return RpcCommon.RpcCallbackResult.Cancel;
                                }

                                if (_cancel)
                                {
                                    return RpcCommon.RpcCallbackResult.Cancel;
                                }

                                return RpcCommon.RpcCallbackResult.OK;
                            });

                        // Success and error callbacks both run on the thread-pool thread, not the
                        // thread that made the call.
                        COMHelper.InvokeJsCallBack(successCallback, new object[] { response });
                    }
                    catch (Exception ex)
                    {
                        // The exception message goes to the log, the error callback and the
                        // metric; response keeps the empty value it started with.
                        LogUtil.Logger.Error(errorMsg = ex.Message);

                        COMHelper.InvokeJsCallBack(errorCallback, new object[] { errorMsg });
                    }

                    // Stopped after the callbacks, so the elapsed time includes time spent in the
                    // script's success or error handler.
                    timer.Stop();
                    
                    var contractPerformanceEvent = MetricEventCreator.ContractPerformanceMetricsCreator.CreateEvent(request, timer.ElapsedMilliseconds, response, errorMsg);
                    if (contractPerformanceEvent != null)
                    {
                        DeliveryHelper.SendWithGTA(contractPerformanceEvent);
                    }

                    // Cleared last, after the metric, so the instance stays busy until the whole
                    // worker finishes.
                    _taskRunning = false;
                });
        }

        /// <summary>
        /// Only sets the flag; it takes effect the next time RpcClient runs the progress or cancel
        /// callback.
        /// </summary>
        public void Cancel()
        {
            _cancel = true;
        }

        private bool _cancel = false;

        private bool _taskRunning = false;
    }

    /// <summary>
    /// Injection object wrapper for VantageRpcClient
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class VantageRpcClientWrapper
    {
        public VantageRpcClient MakeRequestAsync(
            string request,
            object successCallback,
            object errorCallback,
            object progressCallback)
        {
            // Preprocessing runs before the client is made, so the metric records the rewritten
            // request text.
            request = PreprocessRequest(request);
            var rpcClient = new VantageRpcClient();
            rpcClient.MakeRequestAsync(request, successCallback, errorCallback, progressCallback);
            return rpcClient;
        }

        private string PreprocessRequest(string request)
        {
            try
            {
                // Only a request that parses as a JSON object gets the contract-specific changes
                // below.
                if(Windows.Data.Json.JsonObject.TryParse(request, out var requestJsonObject))
                {
                    var contractName = requestJsonObject.GetJsonObjectStringValue("contract");
                    var commandName = requestJsonObject.GetJsonObjectStringValue("command");

                    if (contractName == "Vantage.UpdateUI" && commandName == "NeedRefresh")
                    {
                        // For a refresh request, whatever payload was sent is replaced by the
                        // folder the WebView2 interceptor is using now.
                        requestJsonObject["payload"] = Windows.Data.Json.JsonValue.CreateStringValue(GarneVel.Utilities.WebView2RequestInterceptor.GetInstance().CurrentUsingFolder);
                    }
                    else if (contractName == "Vantage.Telemetry" && commandName == "LogEnforcedEvent")
                    {
                        var payload = requestJsonObject.GetJsonObjectStringValue("payload");
                        if (!string.IsNullOrEmpty(payload) && Windows.Data.Json.JsonObject.TryParse(payload, out var payloadJson) && payloadJson.ContainsKey("EventName"))
                        {
                            var eventName = payloadJson["EventName"]?.GetString();
                            // The event name matches ignoring case, so "firstrun" counts too.
                            if ("FirstRun".Equals(eventName, StringComparison.InvariantCultureIgnoreCase)) 
                            {
                                // Local time is used, and the "/" in the format becomes the
                                // current culture's date separator; the result of the save is
                                // discarded and the request goes on either way.
                                _ = Features.Storage.SettingsAgent.SetValue("VantageShell", "VantageFirstRun", DateTime.Now.ToString("yyyy/MM/dd, HH:mm:ss"));
                            }
                        }
                    }
                }

                // Every request that gets this far is tagged with the current app's brand; "?."
                // gives a null brand when no current app is found.
                requestJsonObject["clientId"] = Windows.Data.Json.JsonValue.CreateStringValue(GarneVel.Utilities.AppIdentify.GetCurrentVantageApp()?.Brand);
                
                request = requestJsonObject.ToString();
            }
            catch (Exception e)
            {
                // Anything thrown above lands here, and since request is reassigned only at the
                // end of the try, the original text is returned unchanged.
                LogUtil.Logger.Error("Exception while PreprocessRequest. ErrMsg: " + e.Message);
            }
            return request;
        }
    }
}
