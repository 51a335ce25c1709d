/*
 * Turns raw JSON bodies into V2 model objects, and objects back into JSON, using
 * DataContractJsonSerializer. Member names come from the DataMember attributes.
 */
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

namespace Evritra.CompendiumApi.V2.Utilities
{
    /// <summary>
    /// Provides methods for both serializing and deserializing objects
    /// to JSON.
    /// </summary>
    internal sealed class Serializer
    {
        /// <summary>
        /// Null input yields null. The serializer is built for the object's runtime type, not its
        /// declared type.
        /// </summary>
        public static string Serialize( object objectToSerialize )
        {
            string result = null;

            if( objectToSerialize != null )
            {
                var memoryStream = new MemoryStream();
                var dataContractJsonSerializer = new DataContractJsonSerializer( objectToSerialize.GetType() );
                dataContractJsonSerializer.WriteObject( memoryStream, objectToSerialize );
                // After WriteObject the stream sits at its end. Resetting the position to 0 lets
                // the reader return the written JSON instead of an empty string.
                memoryStream.Position = 0;

                var streamReader = new StreamReader( memoryStream );
                result = streamReader.ReadToEnd();

                streamReader.Dispose();
                memoryStream.Dispose();
            }

            return result;
        }

        public static T Deserialize<T>( string rawJson )
        {
            var result = default( T );

            // For null, empty or whitespace input the result is default(T), which is null for
            // Post, IEnumerable<Post> and CategoryQuery.
            if( !string.IsNullOrWhiteSpace( rawJson ) )
            {
                // The string is encoded as UTF-16 bytes, and the JSON reader detects that encoding
                // from the stream.
                using( var memoryStream = new MemoryStream( Encoding.Unicode.GetBytes( rawJson ) ) )
                {
                    var dataContractJsonSerializer = new DataContractJsonSerializer( typeof( T ) );
                    result = ( T )dataContractJsonSerializer.ReadObject( memoryStream );
                }
            }

            return result;
        }
    }
}
