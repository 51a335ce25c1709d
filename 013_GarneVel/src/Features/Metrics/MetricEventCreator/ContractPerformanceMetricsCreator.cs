/*
 * Turns a contract request and response given as JSON, plus the time the shell measured, into a
 * "ContractPerformance" event, but only when the result is unexpected. A result is unexpected when
 * the error code is nonzero or the service time is 2000 or more. The method returns null when the
 * request is empty, when the result is expected, or when any step throws; an exception is logged.
 */
using Features.Metrics.Models;
using GarneVel.Features.Metrics.Services;
using GarneVel.Features.Metrics.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using System;
using System.Collections.Generic;

namespace GarneVel.Features.Metrics.MetricEventCreator
{
    public sealed class ContractPerformanceMetricsCreator
    {
        internal static MetricEvent CreateEvent(string requestStr, long timeSpan, string responseStr, string errorMsg)
        {
            if (string.IsNullOrEmpty(requestStr))
            {
                return null;
            }

            try
            {
                var request = Request.FromJson(requestStr);

                // A missing response is treated as error code -999, so it is always reported.
                var response = !string.IsNullOrEmpty(responseStr) ?
                    Response.FromJson(responseStr) :
                    new Response() { ErrorCode = -999 };

                // Performance is made non-null before IsExpectedResult reads it and before the
                // shell time is added to it.
                response.Performance ??= new Dictionary<string, string>();
                if (IsExpectedResult(response.ErrorCode, response.Performance))
                {
                    return null;
                }

                // The shell time is stored as a string next to the service's own timing entries.
                response.Performance["shell"] = $"{timeSpan}";

                var host = string.Empty;
                var uriPath = string.Empty;
                // Host and path come from the URL last recorded by AppLaunchMetricsCreator; if
                // that URL is relative or invalid, new Uri throws and the event is dropped in the
                // catch below.
                if (!string.IsNullOrEmpty(Utils.LastLaunchUrl))
                {
                    var uri = new Uri(Utils.LastLaunchUrl);
                    host = uri.Authority;
                    uriPath = uri.AbsolutePath;
                }

                var data = new Dictionary<string, object>
                {
                    { "Contract", request.Contract },
                    { "Command", request.Command },
                    { "Performance", response.Performance },
                    { "ErrorCode", response.ErrorCode },
                    { "ErrorMessage", response.ErrorDesc ?? string.Empty},
                    { "Host", host},
                    { "UriPath", uriPath }
                };

                return new MetricEvent("ContractPerformance", data, GTACommand.LogEvent);
            }

            catch (Exception ex)
            {
                LogUtil.Logger.Info("Error when sending contract performance metrics: " + ex.Message);
            }

            return null;
        }

        private static bool IsExpectedResult(int errorCode, Dictionary<string, string> dic)
        {
            // A missing or unparseable service time counts as 0.
            var service = ExtractPropertyAsLong(dic, "service");
            const int upperBoundForExpectedServiceDuration = 2000;
            // With error code 0, a service time of "1500" counts as expected and gives null, while
            // "2500" is reported.
            return errorCode == 0 && service < upperBoundForExpectedServiceDuration;
        }

        private static long ExtractPropertyAsLong(Dictionary<string, string> dic, string property)
        {
            long value = 0;
            if (dic.ContainsKey(property))
            {
                try
                {
                    value = long.Parse(dic[property]);
                }
                catch (Exception ex)
                {
                    // A parse failure is only logged as a warning, and the value stays 0.
                    LogUtil.Logger.Warn(ex.Message);
                }
            }
            return value;
        }
    }
}
