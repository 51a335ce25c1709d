/*
 * Supplies one shared instance that builds A/B testing parameters as a JSON string. Initialize
 * starts a background task that requests extra parameters over RpcClient and stores each key and
 * string value of the returned payload. GetAbParams merges the configured header parameters with
 * those extras, waiting at most 500 ms for the task; an extra value overwrites a configured one
 * with the same key. Without a prior Initialize, neither the extras nor the d_id fallback are
 * added.
 */
using GarneVel;
using GarneVel.Config;
using Windows.Data.Json;

using DeviceInformation = Evritra.VantageService.Utilities.DeviceInformation;
namespace GarneVel.Utilities
{
    using System.Threading.Tasks;

    using Evritra.VantageService.Utilities;

    public class MicroFrontEndsHelper
    {
        /// <summary>
        /// Created eagerly; the private constructor keeps this the only instance.
        /// </summary>
        private static readonly MicroFrontEndsHelper Instance = new MicroFrontEndsHelper();

        /// <summary>
        /// Null until Initialize runs, and GetAbParams checks it to decide whether to add anything
        /// beyond the configured parameters.
        /// </summary>
        private Task _getExtraAbParamsTask;

        /// <summary>
        /// Filled by the background task and read by GetAbParams only after that task has finished
        /// in time.
        /// </summary>
        private readonly Dictionary<string, string> _extraAbParams = new Dictionary<string, string>();
        
        private MicroFrontEndsHelper()
        {
        }

        public static MicroFrontEndsHelper GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Starts retrieving the extra A/B parameters in the background.
        /// </summary>
        public void Initialize()
        {
            // Runs on the thread pool so Initialize returns immediately; failures are logged
            // inside the task and never reach the caller.
            _getExtraAbParamsTask = Task.Run(() =>
            {
                try
                {
                    RpcClient client = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                    JsonObject request = new JsonObject
                    {
                        { "contract", JsonValue.CreateStringValue("GarneVel.ConfigInfo") },
                        { "command", JsonValue.CreateStringValue("Get-ABParams") }
                    };
                    // The response is a JSON object whose payload member is itself a JSON string,
                    // which is parsed a second time below.
                    JsonObject responseObj = JsonObject.Parse(client.MakeRequest(request.Stringify(), null, null));
                    if (responseObj == null)
                    {
                        LogUtil.Logger.Error("MicroFrontEndsHelper.Initialize: JsonObject.Parse(res) returned null.");
                        return;
                    }

                    IJsonValue payloadValue = responseObj["payload"];
                    // A missing or null payload ends the task quietly, leaving the extra
                    // parameters empty.
                    if (payloadValue == null || payloadValue.ValueType == JsonValueType.Null)
                    {
                        return;
                    }
                    
                    JsonObject payloadObj = JsonObject.Parse(payloadValue.GetString());
                    if (payloadObj == null)
                    {
                        LogUtil.Logger.Error("MicroFrontEndsHelper.Initialize: JsonObject.Parse(payload) returned null.");
                        return;
                    }

                    foreach (KeyValuePair<string, IJsonValue> option in payloadObj)
                    {
                        // GetString throws on a non-string value, which ends the loop with only
                        // the pairs stored before it.
                        _extraAbParams.Add(option.Key, option.Value.GetString());
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error("Exception while MicroFrontEndsHelper.Initialize. ErrMsg: " + e.Message);
                }
            });
        }

        public string GetAbParams()
        {
            // #1. Get the A/B parameters from the configuration service;
            Dictionary<string, string> abParams = ConfigAgent.Config?.Headers.AbParam;
            // Built fresh on each call, so every call reflects the current configuration.
            JsonObject returnValue = new JsonObject();
            if (abParams != null)
            {
                foreach (var entry in abParams)
                {
                    returnValue[entry.Key] = JsonValue.CreateStringValue(entry.Value);
                }
            }

            // #2. Append the extra A/B parameters if they were retrieved in time;
            if (_getExtraAbParamsTask != null)
            {
                // WaitAny returns 0 only if the fetch task ends within 500 ms. For example, a task
                // done after 200 ms with two pairs copies both. A task still running at 500 ms, or
                // done with no pairs, adds d_id instead, and each such call waits again.
                if (Task.WaitAny(_getExtraAbParamsTask, Task.Delay(500)) == 0 && _extraAbParams.Count > 0)
                {
                    foreach (KeyValuePair<string, string> pair in _extraAbParams)
                    {
                        returnValue[pair.Key] = JsonValue.CreateStringValue(pair.Value);
                    }
                }
                else
                {
                    // The d_id is not mandatory, but is still nice to have to make A/B testing more accurate.
                    returnValue["d_id"] =
                        JsonValue.CreateStringValue(DeviceInformation.Device.Smbios.EvritraDeviceId ?? "unknown");
                }
            }

            // Example: configured {a:1} plus extra {b:2} yields {"a":"1","b":"2"}, since every
            // value is written as a JSON string.
            return returnValue.Stringify();
        }
    }
}
