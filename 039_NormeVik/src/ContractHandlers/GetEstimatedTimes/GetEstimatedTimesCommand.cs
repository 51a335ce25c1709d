/*
 * Computes estimated times for the raw payload string. It returns them as hours, minutes, seconds
 * and total milliseconds in a JSON success response, and any failure comes back as an error
 * response.
 */
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Services;
using Newtonsoft.Json;
using System;
using NormeVik.Core.Responses;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.GetEstimatedTimes
{
    public static class GetEstimatedTimesCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                var service = new GetEstimatedTimeService(null);
                var responseResult = service.GetEstimatedTimes(payload);
                // Fields are copied one by one from the service result into the response type, so
                // a new field there stays out of the response until it is added here.
                var payloadData = new EstimatedTimeResponse()
                {
                    Hours = responseResult.Result.Hours,
                    Minutes = responseResult.Result.Minutes,
                    Seconds = responseResult.Result.Seconds,
                    TotalMilliseconds = responseResult.Result.TotalMilliseconds
                };

                return new Response()
                {
                    Type = ResponseType.Success,
                    Payload = JsonConvert.SerializeObject(payloadData),
                    ErrorDesc = "Success"
                };
            }
            catch (Exception ex)
            {
                return ResponseUtilities.ExceptionMessageFactory(ex);
            }
        }
    }
}
