// Stand-in for the service (not in the code) on its RPC endpoint 8EEFA2E8-D033-4A08-A484-139C0B09371D and on the
// endpoint 036 names "<caller-id>" (a placeholder name, kept), for the contracts the addins call on them and nothing
// in the tree answers:
//   Utilities.DeviceFilter/calc         the payload (a JsonLogic expression) evaluated over the data file's
//                                       "HypothesisGroups" and "Device" objects: {"result": value}
//   VantageService.OOBE/Calc-QuietPeriod {"isQuietPeriod": data "QuietPeriod"}
//   VantageService.DeviceInfo/Get-DeviceInfo  data "Device" as JSON
//   SLSApi/Init, ValidateSystem, SetUIShown, SetUIResult, Close   the offer service: an offer is available when
//                                       data "Offer" exists and its uiTemplate.name is among the templates the
//                                       caller supports; it should be shown when "ShouldShowOffer" is true
//   GarneVel.EventHub/*, NotificationCenter/Add-Notification   events and notifications (which the service routes
//                                       on to 027) are acknowledged
//   any other contract/command          the other addins' answers: data "Contracts"[contract][command] as the
//                                       payload (a JSON string as it is, other values as JSON); 404 when absent
// Usage: mono VantageServiceStandIn.exe <data.json>. Each request and answer is printed on a line.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.Jsonlogic;
using GarneVel;
using Newtonsoft.Json.Linq;

namespace VantageServiceStandIn
{
    internal static class Program
    {
        private const string Endpoint = "8EEFA2E8-D033-4A08-A484-139C0B09371D";
        private static JObject _data;

        private static int Main(string[] args)
        {
            _data = args.Length > 0 ? JObject.Parse(File.ReadAllText(args[0])) : new JObject();
            var server = new RpcServer(Endpoint);
            if (!server.Start(Handle) || !new RpcServer("<caller-id>").Start(Handle))
            {
                Console.Error.WriteLine("The service endpoint is taken.");
                return 1;
            }

            Console.WriteLine("service stand-in ready");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        internal static bool Handle(string requestJson, out string responseJson, uint callerPid)
        {
            var request = Request.FromJson(requestJson);
            Response response;
            try
            {
                response = new Response { ErrorCode = 0, Payload = Answer(request.Contract, request.Command, request.Payload) };
            }
            catch (Exception e)
            {
                response = new Response { ErrorCode = 404, ErrorDesc = e.Message };
            }

            responseJson = response.ToJson();
            Console.WriteLine($"{request.Contract}/{request.Command} {request.Payload} -> {response.ErrorCode} {response.Payload}");
            return true;
        }

        private static string Answer(string contract, string command, string payload)
        {
            switch (contract + "/" + command)
            {
                case "Utilities.DeviceFilter/calc":
                    var facts = new JObject { ["HypothesisGroups"] = _data["HypothesisGroups"] ?? new JObject(), ["Device"] = _data["Device"] ?? new JObject() };
                    var result = new LogicProcessor().Evaluate(JToken.Parse(payload), facts);
                    return new JObject { ["result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result) }.ToString();
                case "VantageService.OOBE/Calc-QuietPeriod":
                    return new JObject { ["isQuietPeriod"] = (bool?)_data["QuietPeriod"] ?? false }.ToString();
                case "VantageService.DeviceInfo/Get-DeviceInfo":
                    return (_data["Device"] ?? new JObject()).ToString();
                case "SLSApi/ValidateSystem":
                    var offer = _data["Offer"];
                    var supported = JObject.Parse((string)JObject.Parse(payload)["SupportedTemplatesJson"] ?? "{}")["uiTemplates"]?
                        .Select(t => (string)t["name"]) ?? Enumerable.Empty<string>();
                    var available = offer != null && supported.Contains((string)offer["uiTemplate"]?["name"], StringComparer.OrdinalIgnoreCase);
                    return new JObject
                    {
                        ["Result"] = true,
                        ["OfferAvailable"] = available,
                        ["ShouldShowOffer"] = available && (bool?)_data["ShouldShowOffer"] == true,
                        ["OfferTemplateJson"] = available ? offer.ToString() : null,
                    }.ToString();
                case "SLSApi/Init":
                case "SLSApi/SetUIShown":
                case "SLSApi/SetUIResult":
                case "SLSApi/Close":
                    return new JObject { ["Result"] = true }.ToString();
                default:
                    if (contract == "GarneVel.EventHub" || contract + "/" + command == "NotificationCenter/Add-Notification")
                    {
                        return null;
                    }

                    var answer = _data["Contracts"]?[contract]?[command];
                    if (answer != null)
                    {
                        return answer.Type == JTokenType.String ? (string)answer : answer.ToString(Newtonsoft.Json.Formatting.None);
                    }

                    throw new InvalidOperationException($"{contract}-{command} is not supported");
            }
        }
    }
}
