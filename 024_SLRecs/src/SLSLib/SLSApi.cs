/*
 * Wraps the SLS commands Init, ValidateSystem, Close, SetUIResult and SetUIShown as synchronous
 * RPC calls made through one lazily created shared instance. Each method puts its arguments in an
 * args object and serializes it to JSON as the payload of a Request carrying the SLSApi contract
 * and the command name. It sends that request with a new RpcClient built from the same identifier
 * string, and parses the reply as a Response. A zero ErrorCode means the payload is an
 * SlsApiResponseInfo, whose Result becomes the return value; otherwise, or on an exception, the
 * method returns false.
 */
using GarneVel;
using Evritra.VantageService.Utilities.SerializeUtil;
using Evritra.VantageService.Utilities.Contract;
using SLRecs.Args;
using SLSLib;

namespace SLSLib
{
    public class SLSApi
    {
        private const string SlsApiContract = "SLSApi";
        private static SLSApi _instance;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static SLSApi Instance => _instance ?? (_instance = new SLSApi());

        /// <summary>
        /// error is written only when a response arrives: from the payload on success, or from
        /// ErrorDesc on failure. An exception is only logged as a warning, so error keeps the
        /// caller's value and the method returns false.
        /// </summary>
        public bool Initialize(string deviceInfo, ref string error)
        {
            try
            {
                var request = new SlsInitArgs() 
                {
                    DeviceInfo = deviceInfo
                };

                // Each call builds its own client; none is stored on the instance.
                var rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var requestJson = new Request()
                {
                    Contract = SlsApiContract,
                    Command = "Init",
                    Payload = request.ToJson()
                }.ToJson();

                var message = rpcClient.MakeRequest(requestJson, null, null);
                var response = Response.FromJson(message);

                // Zero is the only code treated as success, and the return value then comes from
                // the service's Result rather than from the transport.
                if (response.ErrorCode == 0)
                {   
                    var responseInfo = SlsApiResponseInfo.FromJson(response.Payload);
                    error = responseInfo.Error;
                    return responseInfo.Result;
                }
                else
                {
                    error = response.ErrorDesc;
                }
            }
            catch (System.Exception exc)
            {
                LogUtil.Logger.Warn("Initialize exception: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// offerAvailable, shouldShowOffer and offerTemplateJson are assigned only when ErrorCode
        /// is zero. After a non-zero code or an exception they keep whatever the caller passed in,
        /// so check the return value before using them.
        /// </summary>
        public bool ValidateSystem(TriggerEvent triggerEvent, string supportedTemplatesJson, ref bool offerAvailable, ref bool shouldShowOffer, ref string offerTemplateJson, ref string error)
        {
            try
            {
                var request = new SlsValidateSystemArgs()
                {
                    TriggerEvent = triggerEvent,
                    SupportedTemplatesJson = supportedTemplatesJson
                };
                var rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var requestJson = new Request()
                {
                    Contract = SlsApiContract,
                    Command = "ValidateSystem",
                    Payload = request.ToJson()
                }.ToJson();

                // Every command here passes null for MakeRequest's two further arguments.
                var message = rpcClient.MakeRequest(requestJson, null, null);
                var response = Response.FromJson(message);

                if (response.ErrorCode == 0)
                {
                    var responseInfo = SlsApiResponseInfo.FromJson(response.Payload);
                    offerAvailable = responseInfo.OfferAvailable;
                    shouldShowOffer = responseInfo.ShouldShowOffer;
                    offerTemplateJson = responseInfo.OfferTemplateJson;
                    error = responseInfo.Error;
                    return responseInfo.Result;
                }
                else
                {
                    error = response.ErrorDesc;
                }
            }
            catch (System.Exception exc)
            {
                LogUtil.Logger.Warn("ValidateSystem exception: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// timeout is passed to the service in SlsCloseArgs; this method does nothing else with it.
        /// </summary>
        public bool Close(int timeout, ref string error)
        {
            try
            {
                var request = new SlsCloseArgs
                {
                    Timeout = timeout
                };

                var rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var requestJson = new Request()
                {
                    Contract = SlsApiContract,
                    Command = "Close",
                    Payload = request.ToJson()
                }.ToJson();

                var message = rpcClient.MakeRequest(requestJson, null, null);
                var response = Response.FromJson(message);

                if (response.ErrorCode == 0)
                {
                    var responseInfo = SlsApiResponseInfo.FromJson(response.Payload);
                    error = responseInfo.Error;
                    return responseInfo.Result;
                }
                else
                {
                    error = response.ErrorDesc;
                }
            }
            catch (System.Exception exc)
            {
                LogUtil.Logger.Warn("Close exception: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// Sends the result, the page number and the free-text detail together as one SetUIResult
        /// command.
        /// </summary>
        public bool SetUIResult(UiResult uiResult, uint pageNumber, string resultDetail, ref string error)
        {
            try
            {
                var request = new SlsSetUiResultArgs
                {
                    UiResult = uiResult,
                    PageNumber = pageNumber,
                    ResultDetail = resultDetail
                };

                var rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var requestJson = new Request()
                {
                    Contract = SlsApiContract,
                    Command = "SetUIResult",
                    Payload = request.ToJson()
                }.ToJson();

                var message = rpcClient.MakeRequest(requestJson, null, null);
                var response = Response.FromJson(message);

                if (response.ErrorCode == 0)
                {
                    var responseInfo = SlsApiResponseInfo.FromJson(response.Payload);
                    error = responseInfo.Error;
                    return responseInfo.Result;
                }
                else
                {
                    error = response.ErrorDesc;
                }
            }
            catch (System.Exception exc)
            {
                // Any failure, including a serialization or transport error, is logged with only
                // the exception message and turned into false.
                LogUtil.Logger.Warn("SetUIResult exception: " + exc.Message);
            }

            return false;
        }

        /// <summary>
        /// Reports a page as shown using only its number; otherwise the call has the same shape as
        /// SetUIResult.
        /// </summary>
        public bool SetUIShown(uint pageNumber, ref string error)
        {
            try
            {
                var request = new SlsSetUiShownArgs
                {
                    PageNumber = pageNumber
                };

                var rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                var requestJson = new Request()
                {
                    Contract = SlsApiContract,
                    Command = "SetUIShown",
                    Payload = request.ToJson()
                }.ToJson();

                var message = rpcClient.MakeRequest(requestJson, null, null);
                var response = Response.FromJson(message);

                if (response.ErrorCode == 0)
                {
                    // The payload is parsed only on success; after a non-zero code it is left
                    // unread and ErrorDesc is reported instead.
                    var responseInfo = SlsApiResponseInfo.FromJson(response.Payload);
                    error = responseInfo.Error;
                    return responseInfo.Result;
                }
                else
                {
                    error = response.ErrorDesc;
                }
            }
            catch (System.Exception exc)
            {
                LogUtil.Logger.Warn("SetUIShown exception: " + exc.Message);
            }

            return false;
        }
    }
}
