using System;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Evritra.CompendiumApi.V2.Model;
using Evritra.CompendiumApi.V2.Utilities;

namespace Evritra.CompendiumApi.V2.Services
{
    /// <summary>
    /// Provides methods for accessing the Compendium REST API.  Each request
    /// has a json and raw json version providing access to the raw json returned
    /// by the API and to your data in an object format.
    /// 
    /// NOTE: Make sure to flip the Tls version from 1.0 to 1.2 some where in you app
    /// else you will get a 401 error when making calls.
    /// 
    /// e.g.  System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
    /// 
    /// </summary>
    public sealed class CompendiumAgent
    {
        /// <summary>
        /// Gets a list of posts based on a set of query parameters.
        /// </summary>
        public async Task<IEnumerable<Post>> GetPostsAsync( string publisherId, SearchParameters parameters )
        {
            // Deserializes to null when the reply body is blank.
            var rawPostQuery = ( await GetPostsJsonAsync( publisherId, parameters ) );

            return Serializer.Deserialize<IEnumerable<Post>>( rawPostQuery );
        }

        /// <summary>
        /// Gets a list of posts based on a set of query parameters or without any query parameters.
        /// </summary>
        public async Task<string> GetPostsJsonAsync( string publisherId, SearchParameters parameters )
        {
            // With no parameters the URL ends at "feed/" with no query.
            string queryString = string.Empty;

            if( parameters != null )
                queryString = GetSearchParameterString( parameters );

            // Parameter values other than search terms are inserted into the URL as given, without escaping.
            return await HttpRequestAgent.MakeGetRequestAsync( new Uri( string.Format( "https://app.compendium.com/api/publishers/{0}/feed/{1}", publisherId, queryString ) ) );
        }

        /// <summary>
        /// Gets a post based on a post id.
        /// </summary>
        public async Task<Post> GetPostAsync( string publisherId, string postId )
        {
            // Passes no parameters, so additional fields such as the body are not requested here.
            var rawPostResponse = ( await GetPostJsonAsync( publisherId, postId, null ) );

            return Serializer.Deserialize<Post>( rawPostResponse );
        }

        /// <summary>
        /// Get a post based on a post id with optional parameters.
        /// This is mostly used for getting the full body of a post.
        /// </summary>
        public async Task<string> GetPostJsonAsync( string publisherId, string postId, SearchParameters parameters )
        {
            string queryString = string.Empty;

            if( parameters != null )
                queryString = GetSearchParameterString( parameters );

            // The post id is appended directly after "feed/", and the query string, if any,
            // follows with no separator.
            return await HttpRequestAgent.MakeGetRequestAsync(
                                               new Uri(
                                                        string.Format(
                                                              "https://app.compendium.com/api/publishers/{0}/feed/{1}{2}"
                                                            , publisherId
                                                            , postId
                                                            , queryString
                                                            )
                                                        )
                                               );
        }


        /// <summary>
        /// Gets a list of top level blog metadata based on your credentials.
        /// </summary>
        public async Task<CategoryQuery> GetCategoriesAsync( string username, string password, string networkUrl )
        {
            // This call always sends credentials, but they are only attached when both parts are
            // non-blank.
            var credentials = new NetworkCredential( username, password );

            var rawBlogQuery = ( await HttpRequestAgent.MakeAuthenticatedGetRequestAsync(
                                                             new Uri( "https://api.compendiumblog.com/app/blogs?NetworkUrl=" + networkUrl )
                                                            , credentials
                                                            ) );

            return Serializer.Deserialize<CategoryQuery>( rawBlogQuery );
        }

        /// <summary>
        /// Builds the query by appending "&amp;name=value" pairs and then turning the first "&amp;"
        /// into "?". Returns an empty string when no filter is set. Count 0 means the page size is
        /// left out.
        /// </summary>
        private string GetSearchParameterString( SearchParameters parameters )
        {
            string searchParameterUrl = string.Empty;

            //count
            if( parameters.Count != 0 )
                searchParameterUrl += "&page_size=" + parameters.Count;


            //post type
            if( !string.IsNullOrWhiteSpace( parameters.PostType ) )
                searchParameterUrl += "&content_type=" + parameters.PostType;

            //category
            if( !string.IsNullOrWhiteSpace( parameters.CategoryId ) )
                searchParameterUrl += "&categories=" + parameters.CategoryId;

            //search terms
            if( !string.IsNullOrWhiteSpace( parameters.SearchTerms ) )
                searchParameterUrl += "&search_terms=" + Uri.EscapeDataString( parameters.SearchTerms );

            //persona
            if( !string.IsNullOrWhiteSpace( parameters.Persona ) )
                searchParameterUrl += "&persona=" + parameters.Persona;

            //language
            if( !string.IsNullOrWhiteSpace( parameters.LanguageId ) )
                searchParameterUrl += "&language=" + parameters.LanguageId;

            //other fields
            if( parameters.IncludeBody || parameters.IncludeBodyText || parameters.IncludeLanguage || parameters.IncludePersona )
            {
                // Reached only when at least one flag is set, so at least one entry follows and
                // trimming the trailing comma leaves a valid list.
                searchParameterUrl += "&additional_fields=[";

                // Body takes precedence, so when both body flags are set only "body" is requested.
                if( parameters.IncludeBody ) //Can't include both body and body text at the same time... preserve quota!
                    searchParameterUrl += "%22body%22,";
                else if( parameters.IncludeBodyText ) //Can't include both body and body text at the same time... preserve quota!
                    searchParameterUrl += "%22body_text%22,";

                if( parameters.IncludeLanguage )
                    searchParameterUrl += "%22language%22,";

                if( parameters.IncludePersona )
                    searchParameterUrl += "%22persona%22,";

                // Drops the trailing comma after the last quoted entry. If IncludeBodyText were
                // the only flag set together with IncludeBody, the result would still be ["body"].
                searchParameterUrl = searchParameterUrl.Substring( 0, searchParameterUrl.Length - 1 );
                searchParameterUrl += "]";
            }

            //fields
            if( parameters.IncludedFields != null && parameters.IncludedFields.Count() > 0 )
            {
                searchParameterUrl += "&include_fields=[";

                // Each name is wrapped in encoded double quotes (%22), e.g. ["title","id"] as
                // [%22title%22,%22id%22].
                foreach( var cpf in parameters.IncludedFields )
                    searchParameterUrl += "%22" + cpf + "%22,";

                searchParameterUrl = searchParameterUrl.Substring( 0, searchParameterUrl.Length - 1 );
                searchParameterUrl += "]";
            }

            //custom fields
            if( parameters.CustomFieldFilters != null && parameters.CustomFieldFilters.Count() > 0 )
            {
                searchParameterUrl += "&custom_fields=[";

                foreach( var cpf in parameters.CustomFieldFilters )
                {
                    // Opens an encoded JSON object: %7B is "{", %3A is ":", %2C is ",". Field name
                    // and value are inserted without escaping.
                    searchParameterUrl += "%7B%22fieldname%22%3A%22" + cpf.FieldName + "%22%2C%22value%22%3A%22"  + cpf.Value + "%22%2C%22operator%22%3A";

                    // An operator with no case leaves the object unterminated, which corrupts the
                    // list.
                    switch( cpf.Operator )
                    {
                        case CustomFieldOperator.Equals:
                            searchParameterUrl += "%22eq%22%7D,";
                            break;
                        case CustomFieldOperator.ExclusiveEquals:
                            searchParameterUrl += "%22eq-and%22%7D,";
                            break;
                        case CustomFieldOperator.InclusiveEquals:
                            searchParameterUrl += "%22eq-or%22%7D,";
                            break;
                        case CustomFieldOperator.DoesNotEqual:
                            searchParameterUrl += "%22ne%22%7D,";
                            break;
                        case CustomFieldOperator.Contains:
                            searchParameterUrl += "%22co%22%7D,";
                            break;
                        case CustomFieldOperator.DoesNotContain:
                            searchParameterUrl += "%22nc%22%7D,";
                            break;
                        case CustomFieldOperator.Missing:
                            searchParameterUrl += "%22missing%22%7D,";
                            break;
                        case CustomFieldOperator.MissingOrBlank:
                            searchParameterUrl += "%22missing-or-blank%22%7D,";
                            break;
                        case CustomFieldOperator.Exists:
                            searchParameterUrl += "%22exists%22%7D,";
                            break;
                        case CustomFieldOperator.ExistsWithValue:
                            searchParameterUrl += "%22exists-with-value%22%7D,";
                            break;
                    }
                }

                // Removes the comma after the final object, which every case appends.
                searchParameterUrl = searchParameterUrl.Substring( 0, searchParameterUrl.Length - 1 );
                searchParameterUrl += "]";
            }

            //replace the first & with ?
            if( searchParameterUrl != string.Empty )
            {
                //removes the first character since it is already a &
                searchParameterUrl = "?" + searchParameterUrl.Substring( 1 );
            }

            return searchParameterUrl;
        }
    }
}
