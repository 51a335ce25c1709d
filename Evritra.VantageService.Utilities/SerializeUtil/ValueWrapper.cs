using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.SerializeUtil
{
    /// <summary>
    /// Wraps one value so that it serializes as {"Value": ...}.
    /// </summary>
    public class ValueWrapper<T> : Serialization<ValueWrapper<T>>
    {
        public ValueWrapper()
        {
        }

        public ValueWrapper(T value)
        {
            Value = value;
        }

        [JsonProperty("Value")]
        public T Value { get; set; }
    }
}
