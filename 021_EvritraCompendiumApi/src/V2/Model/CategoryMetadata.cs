/*
 * Category entry in the Success list that GetCategoriesAsync reads from the blogs endpoint.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V2.Model
{
    [DataContract]
    public sealed class CategoryMetadata
    {
        /// <summary>
        /// CategoryId is filled from the JSON key "BlogId". A key named "CategoryId" would be
        /// ignored.
        /// </summary>
        [DataMember( Name = "BlogId" )]
        public string CategoryId { get; set; }

        [DataMember( Name = "Title" )]
        public string Title { get; set; }

        [DataMember( Name = "Description" )]
        public string Description { get; set; }

        [DataMember( Name = "Type" )]
        public string Type { get; set; }

        [DataMember( Name = "UrlToken" )]
        public string UrlToken { get; set; }

        /// <summary>
        /// PostCount is 0 when the key is absent, and missing string keys stay null.
        /// </summary>
        [DataMember( Name = "PostCount" )]
        public int PostCount { get; set; }

        [DataMember( Name = "Url" )]
        public string Url { get; set; }

        [DataMember( Name = "ParentId" )]
        public string ParentId { get; set; }

        [DataMember( Name = "NetworkId" )]
        public string NetworkId { get; set; }
    }
}
