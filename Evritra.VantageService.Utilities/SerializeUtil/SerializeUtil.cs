using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.SerializeUtil
{
    /// <summary>
    /// Static JSON helpers, also the ToJson()/ToIntentedJson() extensions for files importing this
    /// namespace. The extensions are generic so that, where the root namespace's object
    /// extensions are imported too, overload resolution picks one without ambiguity.
    /// </summary>
    public static class SerializeUtil
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string ToJson<T>(this T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string ToIntentedJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }

        public static string ToIntentedJson<T>(this T obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }
    }
}
