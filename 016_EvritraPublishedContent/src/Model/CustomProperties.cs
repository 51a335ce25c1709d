/*
 * Holds the per-article settings that an EvritraArticle carries under ArticleSpecificProperties,
 * as a data contract with no XML namespace. Every member sets EmitDefaultValue to false. A null
 * string or list, a false flag, a zero day count or a default DateTime is therefore left out of
 * the serialized output instead of being written.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evritra.PublishedContent.Model
{
    [DataContract(Name = "CustomProperties", Namespace = "")]
    public class CustomProperties
    {
        [DataMember(Name = "TranslatedTitle", EmitDefaultValue = false)]
        public string TranslatedTitle { get; set; }

        [DataMember(Name = "TranslatedBody", EmitDefaultValue = false)]
        public string TranslatedBody { get; set; }

        /// <summary>
        /// When the value is DateTime.MinValue it is not emitted, so after a round trip an unset
        /// date and a missing one read back the same.
        /// </summary>
        [DataMember(Name = "ExpirationDate", EmitDefaultValue = false)]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Zero is not emitted, so a count of zero and an absent count deserialize to the same
        /// value.
        /// </summary>
        [DataMember(Name = "ShowXDaysAfterFirstBoot", EmitDefaultValue = false)]
        public int ShowXDaysAfterFirstBoot { get; set; }

        [DataMember(Name = "Template", EmitDefaultValue = false)]
        public string Template { get; set; }

        [DataMember(Name = "IsFeatured", EmitDefaultValue = false)]
        public bool IsFeatured { get; set; }

        [DataMember(Name = "Filter", EmitDefaultValue = false)]
        public ArticleFilter Filter { get; set; }

        [DataMember(Name = "TargetAppVersion", EmitDefaultValue = false)]
        public string TargetAppVersion { get; set; }

        [DataMember(Name = "RelatedArticleIDs", EmitDefaultValue = false)]
        public List<Guid> RelatedArticleIDs { get; set; }

        [DataMember(Name = "IsToastedArticle", EmitDefaultValue = false)]
        public bool IsToastedArticle { get; set; }
    }

}
