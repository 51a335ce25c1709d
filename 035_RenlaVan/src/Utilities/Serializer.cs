/*
 * Converts to and from JSON with DataContractJsonSerializer for the static type T; it is used for
 * the registration body and the response objects.
 */
namespace RenlaVan.Utilities
{
    using System.IO;
    using System.Runtime.Serialization.Json;
    using System.Text;

    public class Serializer
    {
        public static T Deserialize<T>(string rawJson)
        {
            // Null or whitespace input returns default(T), which is null for classes, without
            // calling the serializer.
            T result = default(T);

            if (!string.IsNullOrWhiteSpace(rawJson))
            {
                // The text is encoded as UTF-16 (Encoding.Unicode), one of the encodings the JSON
                // reader accepts.
                using (var memStreamJson = new MemoryStream(Encoding.Unicode.GetBytes(rawJson)))
                {
                    var ser = new DataContractJsonSerializer(typeof(T));
                    result = (T)ser.ReadObject(memStreamJson);
                }
            }

            return result;
        }

        public static string Serialize<T>(T request)
        {
            var result = string.Empty;

            // A null request yields an empty string, which SendRegistrationAsync treats as
            // failure.
            if (request != null)
            {
                using (var memStreamJson = new MemoryStream())
                {
                    var ser = new DataContractJsonSerializer(typeof(T));
                    ser.WriteObject(memStreamJson, request);
                    var bytes = memStreamJson.ToArray();
                    result = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                }
            }

            return result;
        }
    }
}
