using System;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.Contract;
using GarneVel;
using Newtonsoft.Json.Linq;

namespace GenericMessagingAddin.Shared
{
    /// <summary>
    /// Asks the service's device filter (contract Utilities.DeviceFilter, command calc) to evaluate an expression or to
    /// name the hypothesis group the machine is in; the answer payload is {"result": value}.
    /// </summary>
    public static class DeviceFilterHelper
    {
        private const string ServiceEndpoint = "8EEFA2E8-D033-4A08-A484-139C0B09371D";

        /// <summary>The machine's group of hypothesis <paramref name="name"/>; null when unknown or on error.</summary>
        public static string GetHypothesisGroup(string name)
        {
            try
            {
                return CalcFilter<string>(new JObject { ["var"] = "HypothesisGroups." + name }.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error($"GetHypothesisGroup({name}) failed. ErrMsg: {ex.Message}");
                return null;
            }
        }

        public static T CalcFilter<T>(string expression)
        {
            var request = new Request { Contract = "Utilities.DeviceFilter", Command = "calc", Payload = expression }.ToJson();
            var response = Response.FromJson(new RpcClient(ServiceEndpoint).MakeRequest(request, null, null));
            if (response == null || response.ErrorCode != 0 || string.IsNullOrEmpty(response.Payload))
            {
                return default(T);
            }

            var result = JObject.Parse(response.Payload)["result"];
            return result == null || result.Type == JTokenType.Null ? default(T) : result.ToObject<T>();
        }
    }
}
