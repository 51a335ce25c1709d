/*
 * Sends a GET request and returns the body as a string. The Authorization header is added only
 * when usable credentials are supplied, so one method serves both the open feed calls and the
 * credentialed blogs call.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Evritra.CompendiumApi.V2.Utilities
{
    /// <summary>
    /// Provides methods for making HTTP requests, optionally sending
    /// basic authentication credentials.
    /// </summary>
    internal class HttpRequestAgent
    {
        public static async Task<string> MakeAuthenticatedGetRequestAsync( Uri url, NetworkCredential credentials )
        {
            string rawResult;
            var acceptType = "application/vnd.compendium.blog;version=2,application/json";

            var httpWebRequest = ( HttpWebRequest )WebRequest.Create( url );
            httpWebRequest.Method = "GET";
            httpWebRequest.Accept = acceptType;

            // The header is skipped when credentials are null or when the name or password is
            // empty or whitespace. User "a" with password "b" sends "Basic YTpi".
            if( ( credentials != null ) && !string.IsNullOrWhiteSpace( credentials.UserName ) && !string.IsNullOrWhiteSpace( credentials.Password ) )
            {
                var combinedCredentials = credentials.UserName + ":" + credentials.Password;
                var base64Credentials = "Basic " + Convert.ToBase64String( Encoding.UTF8.GetBytes( combinedCredentials ) );
                httpWebRequest.Headers[ "Authorization" ] = base64Credentials;
            }

            // Error status codes surface here as a WebException, and in that case no body is
            // returned.
            var webResponse = await httpWebRequest.GetResponseAsync();

            var httpWebResponse = ( HttpWebResponse )webResponse;

            var streamReader = new StreamReader( httpWebResponse.GetResponseStream() );
            rawResult = streamReader.ReadToEnd();

            // The body has already been read to the end, so disposing the response and reader now
            // loses nothing.
            webResponse.Dispose();
            httpWebResponse.Dispose();
            streamReader.Dispose();

            return rawResult;
        }

        /// <summary>
        /// Passes null credentials, so the request goes out with no Authorization header.
        /// </summary>
        public static async Task<string> MakeGetRequestAsync( Uri url )
        {
            return await MakeAuthenticatedGetRequestAsync( url, null );
        }
    }
}
