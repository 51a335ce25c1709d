/*
 * One post from the V2 publisher feed. GetPostsAsync reads a JSON array of these, and GetPostAsync
 * reads a single one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evritra.CompendiumApi.V2.Model
{
    [DataContract]
    public sealed class Post
    {
        [DataMember( Name = "id" )]
        public string Id { get; set; }

        [DataMember( Name = "title" )]
        public string Title { get; set; }

        [DataMember( Name = "body" )]
        public string Body { get; set; }

        [DataMember( Name = "featured_image" )]
        public string FeaturedImage { get; set; }

        /// <summary>
        /// The publish date stays as the raw string from the feed.
        /// </summary>
        [DataMember( Name = "publish_date" )]
        public string PublishDate { get; set; }

        /// <summary>
        /// Url is filled from the "web_url" key, and Type below is filled from "content_type", so
        /// the property names differ from the JSON keys.
        /// </summary>
        [DataMember( Name = "web_url" )]
        public string Url { get; set; }

        [DataMember( Name = "categories" )]
        public IEnumerable<Category> Categories { get; set; }

        [DataMember( Name = "author" )]
        public Author Author { get; set; }

        [DataMember( Name = "content_type" )]
        public ContentType Type { get; set; }
    }
}
