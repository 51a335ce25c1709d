using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evritra.VantageService.Utilities
{
    public static class JsonUtil
    {
        /// <summary>
        /// Indented JSON text, or the input itself when it is not JSON.
        /// </summary>
        public static string Prettify(string json)
        {
            try
            {
                return JToken.Parse(json).ToString(Formatting.Indented);
            }
            catch (Exception)
            {
                return json;
            }
        }

        /// <summary>
        /// True for a JSON object or array text.
        /// </summary>
        public static bool IsJson(string text)
        {
            var trimmed = text?.Trim();
            if (string.IsNullOrEmpty(trimmed) || !(trimmed.StartsWith("{") || trimmed.StartsWith("[")))
            {
                return false;
            }

            try
            {
                JToken.Parse(trimmed);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }
    }
}
