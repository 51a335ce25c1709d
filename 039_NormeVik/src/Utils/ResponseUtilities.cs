using NormeVik.Core.Utils;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace NormeVik.Utils
{
    /// <summary>
    /// Utility class for generating responses when error occurs
    /// </summary>
    public static class ResponseUtilities
    {
        /// <summary>
        /// Generate a exception message to Action Engine
        /// </summary>
        public static Response ExceptionMessageFactory(Exception ex, int errorCode = -1)
        {
            // The message is wrapped as a one-field JSON object so ErrorDesc is always valid JSON,
            // even when the text holds quotes or line breaks.
            var jsonMessage = new JObject() { { "Message", ex.Message } };

            LogUtil.Logger.Error(ex.Message);
            LoggerUtils.LogStackTraceIfDebug(ex);

            // The default error code is -1, so callers that pass no code still get a nonzero
            // failure code.
            return new Response()
            {
                ErrorCode = errorCode,
                ErrorDesc = jsonMessage.ToString(Formatting.None)
            };
        }
    }
}
