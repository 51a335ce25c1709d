// Replacement for WinRT Windows.Data.Json (JsonObject, JsonValue), which only Windows runs: the members 003 and
// 010 call, handed on to Newtonsoft.Json. As in WinRT, a GetNamed* of a missing key or of another type throws.
using System;
using Newtonsoft.Json.Linq;

namespace Windows.Data.Json
{
    public sealed class JsonObject
    {
        private readonly JObject _object;

        public JsonObject() : this(new JObject())
        {
        }

        private JsonObject(JObject value)
        {
            _object = value;
        }

        public static JsonObject Parse(string input)
        {
            return new JsonObject(JObject.Parse(input));
        }

        public bool ContainsKey(string key)
        {
            return _object.ContainsKey(key);
        }

        public JsonValue this[string key] => new JsonValue(Named(key, JTokenType.Undefined));

        public JsonObject GetNamedObject(string name)
        {
            return new JsonObject((JObject)Named(name, JTokenType.Object));
        }

        public string GetNamedString(string name)
        {
            return (string)Named(name, JTokenType.String);
        }

        public double GetNamedNumber(string name)
        {
            var token = _object[name] ?? throw new ArgumentException("No value named " + name);
            if (token.Type != JTokenType.Integer && token.Type != JTokenType.Float)
            {
                throw new InvalidOperationException(name + " is not a number");
            }
            return (double)token;
        }

        public bool GetNamedBoolean(string name)
        {
            return (bool)Named(name, JTokenType.Boolean);
        }

        private JToken Named(string name, JTokenType type)
        {
            var token = _object[name] ?? throw new ArgumentException("No value named " + name);
            if (type != JTokenType.Undefined && token.Type != type)
            {
                throw new InvalidOperationException(name + " is not of type " + type);
            }
            return token;
        }

        public override string ToString()
        {
            return _object.ToString(Newtonsoft.Json.Formatting.None);
        }
    }

    public sealed class JsonValue
    {
        private readonly JToken _token;

        internal JsonValue(JToken token)
        {
            _token = token;
        }

        public string GetString()
        {
            if (_token.Type != JTokenType.String)
            {
                throw new InvalidOperationException("The value is not a string");
            }
            return (string)_token;
        }
    }
}
