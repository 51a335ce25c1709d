// Run-time stand-in for WinRT's JSON objects (Windows.Data.Json), handing on to Newtonsoft.Json, and for the user's
// language list (Windows.System.UserProfile.GlobalizationPreferences), taken from the current UI culture.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;

namespace Windows.Data.Json
{
    public enum JsonValueType { Null = 0, Boolean = 1, Number = 2, String = 3, Array = 4, Object = 5 }

    public interface IJsonValue
    {
        JsonValueType ValueType { get; }
        string GetString();
        JsonArray GetArray();
        JsonObject GetObject();
    }

    internal static class JsonValues
    {
        public static IJsonValue From(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return new JsonObject((JObject)token);
                case JTokenType.Array: return new JsonArray((JArray)token);
                default: return new JsonValue(token);
            }
        }

        public static JsonValueType TypeOf(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return JsonValueType.Object;
                case JTokenType.Array: return JsonValueType.Array;
                case JTokenType.String: return JsonValueType.String;
                case JTokenType.Boolean: return JsonValueType.Boolean;
                case JTokenType.Integer:
                case JTokenType.Float: return JsonValueType.Number;
                default: return JsonValueType.Null;
            }
        }

        /// <summary>A getter of the wrong kind fails as WinRT's does, with E_ILLEGAL_METHOD_CALL.</summary>
        public static Exception WrongType() => new COMException("The JSON value is not of the requested type.", unchecked((int)0x8000000E));
    }

    public sealed class JsonValue : IJsonValue
    {
        private readonly JToken _token;

        internal JsonValue(JToken token) { _token = token; }

        public JsonValueType ValueType => JsonValues.TypeOf(_token);
        public string GetString() => _token.Type == JTokenType.String ? (string)_token : throw JsonValues.WrongType();
        public JsonArray GetArray() => throw JsonValues.WrongType();
        public JsonObject GetObject() => throw JsonValues.WrongType();
    }

    public sealed class JsonArray : IJsonValue, IList<IJsonValue>
    {
        private readonly List<IJsonValue> _items;

        internal JsonArray(JArray array) { _items = array.Select(JsonValues.From).ToList(); }

        public JsonValueType ValueType => JsonValueType.Array;
        public string GetString() => throw JsonValues.WrongType();
        public JsonArray GetArray() => this;
        public JsonObject GetObject() => throw JsonValues.WrongType();

        public IJsonValue this[int index] { get => _items[index]; set => _items[index] = value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(IJsonValue item) => _items.Add(item);
        public void Clear() => _items.Clear();
        public bool Contains(IJsonValue item) => _items.Contains(item);
        public void CopyTo(IJsonValue[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<IJsonValue> GetEnumerator() => _items.GetEnumerator();
        public int IndexOf(IJsonValue item) => _items.IndexOf(item);
        public void Insert(int index, IJsonValue item) => _items.Insert(index, item);
        public bool Remove(IJsonValue item) => _items.Remove(item);
        public void RemoveAt(int index) => _items.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public sealed class JsonObject : IJsonValue, IDictionary<string, IJsonValue>
    {
        private readonly Dictionary<string, IJsonValue> _members;

        internal JsonObject(JObject obj) { _members = obj.Properties().ToDictionary(p => p.Name, p => JsonValues.From(p.Value)); }

        /// <summary>Text that is no JSON object fails with WEB_E_INVALID_JSON_STRING, as WinRT's parser does.</summary>
        public static JsonObject Parse(string input)
        {
            try
            {
                return new JsonObject(JObject.Parse(input));
            }
            catch (Exception e)
            {
                throw new COMException("Invalid JSON string: " + e.Message, unchecked((int)0x83750007));
            }
        }

        public JsonValueType ValueType => JsonValueType.Object;
        public string GetString() => throw JsonValues.WrongType();
        public JsonArray GetArray() => throw JsonValues.WrongType();
        public JsonObject GetObject() => this;

        public IJsonValue this[string key] { get => _members[key]; set => _members[key] = value; }
        public ICollection<string> Keys => _members.Keys;
        public ICollection<IJsonValue> Values => _members.Values;
        public int Count => _members.Count;
        public bool IsReadOnly => false;
        public void Add(string key, IJsonValue value) => _members.Add(key, value);
        public void Add(KeyValuePair<string, IJsonValue> item) => _members.Add(item.Key, item.Value);
        public void Clear() => _members.Clear();
        public bool Contains(KeyValuePair<string, IJsonValue> item) => ((IDictionary<string, IJsonValue>)_members).Contains(item);
        public bool ContainsKey(string key) => _members.ContainsKey(key);
        public void CopyTo(KeyValuePair<string, IJsonValue>[] array, int arrayIndex) => ((IDictionary<string, IJsonValue>)_members).CopyTo(array, arrayIndex);
        public IEnumerator<KeyValuePair<string, IJsonValue>> GetEnumerator() => _members.GetEnumerator();
        public bool Remove(string key) => _members.Remove(key);
        public bool Remove(KeyValuePair<string, IJsonValue> item) => ((IDictionary<string, IJsonValue>)_members).Remove(item);
        public bool TryGetValue(string key, out IJsonValue value) => _members.TryGetValue(key, out value);
        IEnumerator IEnumerable.GetEnumerator() => _members.GetEnumerator();
    }
}

namespace Windows.System.UserProfile
{
    public static class GlobalizationPreferences
    {
        public static IReadOnlyList<string> Languages => new[] { string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name) ? "en-US" : CultureInfo.CurrentUICulture.Name };
    }
}
