/*
 * Maps one post record as the content service sends it, using snake_case keys such as publish_date
 * and web_url. Custom fields nest under "fields" as an EvritraFields. Categories, author and
 * content type reuse the Compendium API V2 model types. Unlike the other contracts here, no member
 * sets EmitDefaultValue to false.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Evritra.PublishedContent.Model.Deserialized
{
    [DataContract]
    public class EvritraPost
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "body")]
        public string Body { get; set; }

        [DataMember(Name = "featured_image")]
        public string FeaturedImage { get; set; }

        /// <summary>
        /// The publish date is kept as text and is not parsed here.
        /// </summary>
        [DataMember(Name = "publish_date")]
        public string PublishDate { get; set; }

        [DataMember(Name = "fields")]
        public EvritraFields Fields { get; set; }

        [DataMember(Name = "web_url")]
        public string Url { get; set; }

        [DataMember(Name = "categories")]
        public IEnumerable<Evritra.CompendiumApi.V2.Model.Category> Categories { get; set; }

        [DataMember(Name = "author")]
        public Evritra.CompendiumApi.V2.Model.Author Author { get; set; }

        [DataMember(Name = "content_type")]
        public Evritra.CompendiumApi.V2.Model.ContentType Type { get; set; }
    }
}
