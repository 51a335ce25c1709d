/*
 * Serves three generations of the items-to-scan request. The original handler parses
 * ItemsToScanRequest, while V3 and V4 both parse ItemsToScanRequestV3 and differ only in that V4
 * passes false for hiding untestable modules instead of the default true. Each path validates the
 * payload, deserializes it, asks a new GetItemsToScanService for the list and returns it as JSON.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Core.DataTypes.GetItemsToScan;
using NormeVik.Engine.Services;
using NormeVik.Engine.Utils;
using NormeVik.Utils;
using Newtonsoft.Json;
using NormeVik.Core.Utils;
using NormeVik.Core.DataTypes;

namespace NormeVik.ContractHandlers.Legacy.GetItemsToScan
{
    public static class GetItemsToScanCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return HandleGetItemsToScan<ItemsToScanRequest>(payload);
        }

        public static Response HandleV3(string payload, Action<Response> progressCallback = null)
        {
            return HandleGetItemsToScan<ItemsToScanRequestV3>(payload);
        }

        public static Response HandleV4(string payload, Action<Response> progressCallback = null)
        {
            return HandleGetItemsToScan<ItemsToScanRequestV3>(payload, hideUntestableModules: false);
        }

        private static Response HandleGetItemsToScan<T>(string payload, bool hideUntestableModules = true)
        {
            try
            {
                // Validation runs before deserializing, so a payload that fails it throws and
                // becomes an error response without reaching the service.
                PayloadValidation.ThrowIfNotValid<T>(payload);
                var service = new GetItemsToScanService();
                var itemsToScanRequest = GetItemsToScanRequest<T>(payload);

                var response = service.GetItemsToScan(itemsToScanRequest, hideUntestableModules);

                return new Response { Payload = response.ToJson() };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }

        private static IItemsToScanRequest GetItemsToScanRequest<T>(string payload)
        {
            // Line breaks are trimmed before parsing, and the cast requires T to implement
            // IItemsToScanRequest, otherwise it throws InvalidCastException, which the caller's
            // catch handles.
            return (IItemsToScanRequest) JsonConvert.DeserializeObject<T>(payload.TrimLineBreak());
        }
    }
}
