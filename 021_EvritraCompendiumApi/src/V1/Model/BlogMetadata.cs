/*
 * Describes one blog from the Success list of the blogs response. The V1 Serializer fills it
 * through DataContractJsonSerializer, and each property takes the JSON key of the same name.
 */
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V1.Model
{
    [DataContract]
    public sealed class BlogMetadata
    {
        [DataMember( Name = "BlogId" )]
        public string BlogId { get; set; }

        [DataMember( Name = "CategoryId" )]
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
        /// PostCount is an int, so a missing key leaves it at 0, which looks the same as an empty
        /// blog. Missing string keys leave null.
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
