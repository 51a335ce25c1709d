/*
 * Handles a configure-addin request. The payload has its line breaks trimmed and is deserialized
 * with Json.NET, then handed to the ConfigureAddinService singleton, and the outcome is wrapped in
 * a success response. Exceptions from parsing or from configuring become error responses.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Core.DataTypes.ConfigureAddin;
using NormeVik.Core.Utils;
using NormeVik.Services;
using NormeVik.Utils;
using Newtonsoft.Json;
using System;

namespace NormeVik.ContractHandlers.ConfigureAddin
{
    public static class ConfigureAddinCommand
    {
        public static Response Handle(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                var request = JsonConvert.DeserializeObject<ConfigureAddinRequest>(StringUtils.TrimLineBreak(req.Payload));

                var configureAddinTask = ConfigureAddinService.GetInstance().Configure(request);

                var responsePayload = new ConfigureAddinResponse()
                {
                    Result = configureAddinTask.Result
                };
                var returnResponse = new Response
                {
                    Type = ResponseType.Success,
                    Payload = responsePayload.ToJson(),
                    ErrorDesc = "Success"
                };
                return returnResponse;
            }
            catch (Exception ex)
            {
                return ResponseUtilities.ExceptionMessageFactory(ex);
            }
        }
    }
}
