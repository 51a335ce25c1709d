using System;

namespace Evritra.CompendiumApi.V1.Model
{
    /// <summary>
    /// Represents the search parameters of a post to get
    /// </summary>
    public sealed class SearchParameters
    {
        /// <summary>
        /// Count value
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// Page number value
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// Enum value for Sort.Valid values are Title / CustomProperties.Key
        /// </summary>
        public string Sort { get; set; }
        /// <summary>
        /// Enum value for Order.Valid values are Asc and Desc.
        /// </summary>
        public string Order { get; set; }
        /// <summary>
        /// SearchTerm if any.
        /// </summary>
        public string SearchTerms { get; set; }
        /// <summary>
        /// Status of the post.  Valid values are Draft, Private,PrivatelyPublished & InReview
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// Exclude Status.  Valid values are Draft, Private,PrivatelyPublished & InReview
        /// </summary>
        public string ExcludeStatus { get; set; }
        /// <summary>
        /// Network Id of the Post
        /// </summary>
        public string NetworkId { get; set; }
        /// <summary>
        /// Custom Property for searching in urlencoded query-string format. 
        /// </summary>
        public string CustomPropertyQuery { get; set; }
        /// <summary>
        /// Posts published/to be published on or after this timestamp.
        /// </summary>
        public string PublishStartDate { get; set; }
        /// <summary>
        /// Posts published/to be published on or before this timestamp.
        /// </summary>
        public string PublishEndDate { get; set; }
        /// <summary>
        /// Category Guid.
        /// </summary>
        public string CategoryId { get; set; }
        /// <summary>
        /// Post type.  Valid values are Creator & Media
        /// </summary>
        public string PostType { get; set; }
    }
}
