using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Evritra.CompendiumApi.V1.Model
{
    /// <summary>
    /// Represents the properties of a Post in Compendium
    /// </summary>
    [DataContract]
    public sealed class Post
    {
        /// <summary>
        /// Unique identifier of the post
        /// </summary>
        [DataMember(Name = "PostId")]
        public string PostId { get; set; }
        /// <summary>
        /// First Name of the post creator
        /// </summary>
        [DataMember(Name = "CreatorFirstName")]
        public string CreatorFirstName { get; set; }
        /// <summary>
        /// Last name of the post creator
        /// </summary>
        [DataMember(Name = "CreatorLastName")]
        public string CreatorLastName { get; set; }
        /// <summary>
        /// Creation Timestamp of the post
        /// </summary>
        [DataMember(Name = "CreationTimestamp")]
        public string CreationTimestamp { get; set; }
        /// <summary>
        /// User id of the post creator
        /// </summary>
        [DataMember(Name = "UserId")]
        public string UserId { get; set; }
        /// <summary>
        /// Title of the post 
        /// </summary>
        [DataMember(Name = "Title")]
        public string Title { get; set; }
        /// <summary>
        /// Whether the post will be a sticky post
        /// </summary>
        [DataMember(Name = "Sticky")]
        public bool Sticky { get; set; }
        /// <summary>
        /// Body content of the post
        /// </summary>
        [DataMember(Name = "Body")]
        public string Body { get; set; }        
        /// <summary>
        /// The date the content will be published and available to the end user
        /// </summary>
        [DataMember(Name = "PublicationTimestamp")]
        public string PublicationTimestamp { get; set; }        
        /// <summary>
        /// Hostname of the post
        /// </summary>
        [DataMember(Name = "Url")]
        public string Url { get; set; }
        /// <summary>
        /// The status of the post.  Valid Values: Draft, Private, PrivatelyPublished, InReview
        /// </summary>
        [DataMember(Name = "Status")]
        public string Status { get; set; }
        /// <summary>
        /// The end user requested to save the content to this Title but not yet approved
        /// </summary>
        [DataMember(Name = "EditedTitle")]
        public string EditedTitle { get; set; }
        /// <summary>
        /// The end user requested to save whether the post will be a sticky post
        /// </summary>
        [DataMember(Name = "EditedSticky")]
        public string EditedSticky { get; set; }
        /// <summary>
        /// The end user requested to save the content to this body but not yet approved
        /// </summary>
        [DataMember(Name = "EditedBody")]
        public string EditedBody { get; set; }
        /// <summary>
        /// The end user requested to save the content to this publication timestamp but not yet approved
        /// </summary>
        [DataMember(Name = "EditedPublicationTimestamp")]
        public string EditedPublicationTimestamp { get; set; }
        /// <summary>
        /// IsLive Boolean
        /// </summary>
        [DataMember(Name = "IsLive")]
        public bool IsLive { get; set; }
        /// <summary>
        /// IsPublished Boolean
        /// </summary>
        [DataMember(Name = "IsPublished")]
        public bool IsPublished { get; set; }
        /// <summary>
        /// Featured Image path of the post
        /// </summary>
        [DataMember(Name = "FeaturedImage")]
        public string FeaturedImage { get; set; }
        /// <summary>
        /// List of customProperties in the post
        /// </summary>
        [DataMember(Name = "CustomProperties")]
        public IEnumerable<CustomProperty> CustomProperties { get; set; }
        /// <summary>
        /// Represents the Content Type Id of the post
        /// </summary>
        [DataMember(Name = "ContentTypeId")]
        public string ContentTypeId { get; set; }
        /// <summary>
        /// Represnts the Network Id of the Post
        /// </summary>
        [DataMember(Name = "NetworkId")]
        public string NetworkId { get; set; }
        /// <summary>
        /// List of Blog ids the Post belongs to
        /// </summary>
        [DataMember(Name = "BlogIds")]
        public IEnumerable<string> BlogIds { get; set; }
        /// <summary>
        /// the post slug
        /// </summary>
        [DataMember(Name = "Slug")]
        public string Slug { get; set; }
        /// <summary>
        /// Publish date of the post
        /// </summary>
        [DataMember(Name = "PublishDate")]
        public string PublishDate { get; set; }
    }
}
