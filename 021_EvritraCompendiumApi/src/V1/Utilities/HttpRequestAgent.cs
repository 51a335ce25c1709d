/*
 * Sends a GET request with a hand-built Basic Authorization header and returns the response body
 * as a string, which the V1 agent passes to the Serializer.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Evritra.CompendiumApi.V1.Utilities
{
    /// <summary>
    /// Provides methods for making HTTP requests authenticated with
    /// basic authentication credentials.
    /// </summary>
    internal class HttpRequestAgent
    {
        public static async Task<string> MakeAuthenticatedGetRequestAsync( Uri url, NetworkCredential credentials, string parameters )
        {
            string rawResult;

            // The "user:pass" string is UTF-8 encoded and then Base64 encoded. For user "a" and
            // password "b" this gives "a:b" and the header "Basic YTpi".
            var combinedCredentials = credentials.UserName + ":" + credentials.Password;
            var base64Credentials = "Basic " + Convert.ToBase64String( Encoding.UTF8.GetBytes( combinedCredentials ) );
            // The Accept header lists the vendor media type first, with plain JSON as the
            // fallback.
            var acceptType = "application/vnd.compendium.blog;version=2,application/json";

            var httpWebRequest = ( HttpWebRequest )WebRequest.Create( url );
            httpWebRequest.Method = "GET";
            httpWebRequest.Accept = acceptType;
            httpWebRequest.Headers[ "Authorization" ] = base64Credentials;

            // HttpWebRequest throws a WebException for error status codes such as 401, so a failed
            // call throws here instead of returning a body.
            var webResponse = await httpWebRequest.GetResponseAsync();
            var httpWebResponse = ( HttpWebResponse )webResponse;
            var streamReader = new StreamReader( httpWebResponse.GetResponseStream() );
            rawResult = streamReader.ReadToEnd();

            return rawResult;
        }

        /// <summary>
        /// Two-argument form called by the V1 agent. It forwards an empty string as the third
        /// argument.
        /// </summary>
        public static async Task<string> MakeAuthenticatedGetRequestAsync( Uri url, NetworkCredential credentials )
        {
            return await MakeAuthenticatedGetRequestAsync( url, credentials, string.Empty );
        }
    }
}
