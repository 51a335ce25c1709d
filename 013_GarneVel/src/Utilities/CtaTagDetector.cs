/*
 * Asks a local service over RPC whether the device has the CTA profile tag. It also holds a user
 * flag for internet consent that certificate validation checks. The request payload is a JSON
 * string nested inside the request object, and the reply's payload is parsed again as JSON.
 */
using GarneVel.Utilities.COM;
using Windows.Data.Json;
using Evritra.VantageService.Utilities;

namespace GarneVel.Utilities
{
    public sealed class CtaTagDetector
    {
        /// <summary>
        /// Evaluated on every read, so each access makes a new RPC call.
        /// </summary>
        public static bool IsCtaTagEnabled => CtaTagExists();

        /// <summary>
        /// Defaults to true until set; CertValidator fails validation when it is false.
        /// </summary>
        public static bool UserAgreeInternet { get; set; } = true;

        private static bool CtaTagExists()
        {
            try
            {
                var client = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");


                // create request object
                JsonObject request = new JsonObject
                            {
                                { "contract", JsonValue.CreateStringValue("Utilities.DeviceFilter") },
                                { "command", JsonValue.CreateStringValue("calc") },
                                { "payload", JsonValue.CreateStringValue(new JsonObject
                                    {
                                        { "var", JsonValue.CreateStringValue("DeviceTags.System.Profile.CTA") }
                                    }.Stringify())
                                }
                            };

                var responseStr = client.MakeRequest(request.Stringify());
                var response = Windows.Data.Json.JsonObject.Parse(responseStr);
                if (response == null || response.ContainsKey("payload") == false)
                {
                    LogUtil.Logger.Warn("CtaTagDetector: response is null or missing 'payload'.");
                    return false;
                }

                var payloadObj = Windows.Data.Json.JsonObject.Parse(response["payload"].GetString());
                if (payloadObj == null || payloadObj.ContainsKey("result") == false)
                {
                    LogUtil.Logger.Warn("CtaTagDetector: ctaTag is null or missing 'result'.");
                    return false;
                }

                // The tag counts as present when "result" holds any non-null JSON value. A missing
                // key, a JSON null or any exception gives false.
                return payloadObj["result"].ValueType != JsonValueType.Null;

            }
            catch (System.Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }
            return false;
        }
    }
}
