using System;
using System.Net;
using System.Linq;
using System.Threading.Tasks;

using Evritra.CompendiumApi.V1.Model;
using Evritra.CompendiumApi.V1.Utilities;

namespace Evritra.CompendiumApi.V1.Services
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
        public async Task<PostQuery> GetPostsAsync( string username, string password, SearchParameters parameters )
        {
            string queryString = string.Empty;
            if( parameters != null )
                queryString = GetSearchParameterString( parameters );

            var credentials = new NetworkCredential( username, password );

            // The query string is appended directly to the path; values other than search terms are not escaped.
            var rawPostQuery = ( await HttpRequestAgent.MakeAuthenticatedGetRequestAsync( new Uri( "https://api.compendiumblog.com/app/posts" + queryString ), credentials ) );

            return Serializer.Deserialize<PostQuery>( rawPostQuery );
        }

        /// <summary>
        /// Gets a post based on a post id.
        /// </summary>
        public async Task<PostResponse> GetPostAsync( string username, string password, string postId )
        {
            var credentials = new NetworkCredential( username, password );

            // The post id is concatenated into the path as given.
            var rawPostResponse = ( await HttpRequestAgent.MakeAuthenticatedGetRequestAsync( new Uri( "https://api.compendiumblog.com/app/post/" + postId ), credentials ) );

            return Serializer.Deserialize<PostResponse>( rawPostResponse );
        }

        /// <summary>
        /// Gets a list of top level blog metadata based on your credentials.
        /// </summary>
        public async Task<BlogQuery> GetBlogsAsync( string username, string password, string networkUrl )
        {
            var credentials = new NetworkCredential( username, password );

            // networkUrl is appended without URL encoding.
            var rawBlogQuery = ( await HttpRequestAgent.MakeAuthenticatedGetRequestAsync(
                                                             new Uri( "https://api.compendiumblog.com/app/blogs?NetworkUrl=" + networkUrl )
                                                            , credentials
                                                            ) );

            return Serializer.Deserialize<BlogQuery>( rawBlogQuery );
        }

        /// <summary>
        /// Same pattern as the V2 builder: it collects "&amp;name=value" pairs and turns the first
        /// "&amp;" into "?". Count and Page are left out when they are 0.
        /// </summary>
        private string GetSearchParameterString( SearchParameters parameters )
        {
            string searchParameterUrl = string.Empty;

            //count
            if( parameters.Count != 0 )
                searchParameterUrl += "&Count=" + parameters.Count;

            //page
            if( parameters.Page != 0 )
                searchParameterUrl += "&Page=" + parameters.Page;

            //sort
            if( !string.IsNullOrWhiteSpace( parameters.Sort ) )
                searchParameterUrl += "&Sort=" + parameters.Sort;

            //order
            if( !string.IsNullOrWhiteSpace( parameters.Order ) )
                searchParameterUrl += "&Order=" + parameters.Order;

            //search terms
            if( !string.IsNullOrWhiteSpace( parameters.SearchTerms ) )
                searchParameterUrl += "&SearchTerms=" + Uri.EscapeDataString( parameters.SearchTerms );

            //status
            if( !string.IsNullOrWhiteSpace( parameters.Status ) )
                searchParameterUrl += "&Status=" + parameters.Status;

            // The "~Status" key carries the excluded status.
            if( !string.IsNullOrWhiteSpace( parameters.ExcludeStatus ) )
                searchParameterUrl += "&~Status=" + parameters.ExcludeStatus;

            //network id
            if( !string.IsNullOrWhiteSpace( parameters.NetworkId ) )
                searchParameterUrl += "&NetworkId=" + parameters.NetworkId;

            //custom properties
            if( !string.IsNullOrWhiteSpace( parameters.CustomPropertyQuery ) )
                searchParameterUrl += "&CustomPropertyQuery=" + parameters.CustomPropertyQuery;

            //publish start date
            if( !string.IsNullOrWhiteSpace( parameters.PublishStartDate ) )
                searchParameterUrl += "&PublishStartDate=" + parameters.PublishStartDate;

            //publish end date
            if( !string.IsNullOrWhiteSpace( parameters.PublishEndDate ) )
                searchParameterUrl += "&PublishEndDate=" + parameters.PublishEndDate;

            //category
            if( !string.IsNullOrWhiteSpace( parameters.CategoryId ) )
                searchParameterUrl += "&CategoryId=" + parameters.CategoryId;

            //post type
            if( !string.IsNullOrWhiteSpace( parameters.PostType ) )
                searchParameterUrl += "&PostType=" + parameters.PostType;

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
