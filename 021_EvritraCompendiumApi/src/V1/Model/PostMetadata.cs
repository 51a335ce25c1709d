/*
 * Summary of one post as listed under Success in the V1 posts query response. Each property maps
 * to the JSON key of the same name, and the V1 Serializer fills it.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace  Evritra.CompendiumApi.V1.Model
{
    [DataContract]
    public sealed class PostMetadata
    {
        [DataMember( Name = "PostId" )]
        public string PostId { get; set; }

        [DataMember( Name = "Title" )]
        public string Title { get; set; }

        [DataMember( Name = "UserName" )]
        public string UserName { get; set; }

        [DataMember( Name = "CreatorFirstName" )]
        public string CreatorFirstName { get; set; }

        [DataMember( Name = "CreatorLastName" )]
        public string CreatorLastName { get; set; }

        /// <summary>
        /// Both timestamps stay as the raw strings the API sends. Nothing here parses them, so
        /// callers must handle the date format themselves.
        /// </summary>
        [DataMember( Name = "CreationTimestamp" )]
        public string CreationTimestamp { get; set; }

        [DataMember( Name = "PublicationTimestamp" )]
        public string PublicationTimestamp { get; set; }

        [DataMember( Name = "Url" )]
        public string Url { get; set; }

        /// <summary>
        /// Nested list of field and value pairs, which stays null when the key is absent.
        /// </summary>
        [DataMember( Name = "CustomProperties" )]
        public IEnumerable<CustomProperty> CustomProperties { get; set; }

        [DataMember( Name = "Status" )]
        public string Status { get; set; }

        [DataMember( Name = "UserId" )]
        public string UserId { get; set; }

        [DataMember( Name = "ContentTypeId" )]
        public string ContentTypeId { get; set; }

        /// <summary>
        /// IsLive and IsPublished become false when their keys are missing from the JSON, so a
        /// missing flag reads the same as a false one.
        /// </summary>
        [DataMember( Name = "IsLive" )]
        public bool IsLive { get; set; }

        [DataMember( Name = "IsPublished" )]
        public bool IsPublished { get; set; }

        [DataMember( Name = "Slug" )]
        public string Slug { get; set; }
    }
}
