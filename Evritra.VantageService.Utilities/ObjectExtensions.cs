using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities
{
    /// <summary>
    /// JSON extensions on any object for files importing only this namespace.
    /// </summary>
    public static class ObjectExtensions
    {
        public static string ToJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string ToIntentedJson(this object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
