/*
 * Converts between JSON text and data-contract objects using DataContractJsonSerializer. The
 * agents call Deserialize on each raw response body.
 */
using System.IO;
using System.Text;
using System.Runtime.Serialization.Json;

namespace Evritra.CompendiumApi.V1.Utilities
{
    /// <summary>
    /// Provides methods for both serializing and deserializing objects
    /// to JSON.
    /// </summary>
    internal sealed class Serializer
    {
        /// <summary>
        /// A null input returns null. Otherwise the serializer is built for the runtime type, so a
        /// derived object is written with its own members.
        /// </summary>
        public static string Serialize( object objectToSerialize )
        {
            string result = null;

            if( objectToSerialize != null )
            {
                var memoryStream = new MemoryStream();
                var dataContractJsonSerializer = new DataContractJsonSerializer( objectToSerialize.GetType() );
                dataContractJsonSerializer.WriteObject( memoryStream, objectToSerialize );
                // WriteObject leaves the stream positioned at its end. Without this rewind,
                // ReadToEnd would return an empty string.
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

            // Null, empty or whitespace input such as "  " skips parsing and returns default(T),
            // which is null for the model classes.
            if( !string.IsNullOrWhiteSpace( rawJson ) )
            {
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
