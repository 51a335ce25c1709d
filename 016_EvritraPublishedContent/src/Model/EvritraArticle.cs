/*
 * Describes the article shape that ICompendiumContentProvider returns, used for articles and for
 * category information alike. Several wire names differ from their property names: Id is written
 * as PostId and CategoryIds as BlogIds. Changing a DataMember Name therefore changes the
 * serialized form that readers depend on. Every member omits default values when serialized.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Evritra.PublishedContent.Model
{
    [DataContract(Name = "EvritraArticle", Namespace = "")]
    public class EvritraArticle
    {
        [DataMember(Name = "PostId", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "Title", EmitDefaultValue = false)]
        public string Title { get; set; }

        [DataMember(Name = "Body", EmitDefaultValue = false)]
        public string Body { get; set; }

        [DataMember(Name = "FeaturedImage", EmitDefaultValue = false)]
        public string FeaturedImage { get; set; }

        [DataMember(Name = "PublishDate", EmitDefaultValue = false)]
        public string PublishDate { get; set; }

        [DataMember(Name = "Url", EmitDefaultValue = false)]
        public string Url { get; set; }

        /// <summary>
        /// Holds category IDs as strings, while GetArticleIdsInCategoryAsync and
        /// GetApplicableCategoryIds work with Guid values.
        /// </summary>
        [DataMember(Name = "BlogIds", EmitDefaultValue = false)]
        public IEnumerable<string> CategoryIds { get; set; }

        /// <summary>
        /// A plain string here, whereas EvritraPost.Author is a Compendium API Author object, so
        /// mapping between them has to reduce that object to one text value.
        /// </summary>
        [DataMember(Name = "Author", EmitDefaultValue = false)]
        public string Author { get; set; }

        [DataMember(Name = "ContentTypeId", EmitDefaultValue = false)]
        public string ContentTypeId { get; set; }

        [DataMember(Name = "Slug", EmitDefaultValue = false)]
        public string Slug { get; set; }

        [DataMember(Name = "ArticleSpecificProperties", EmitDefaultValue = false)]
        public CustomProperties ArticleSpecificProperties { get; set; }

        [DataMember(Name = "DefaultTitle", EmitDefaultValue = false)]
        public string DefaultTitle { get; set; }

        [DataMember(Name = "DefaultBody", EmitDefaultValue = false)]
        public string DefaultBody { get; set; }
    }


}
