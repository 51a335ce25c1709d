/*
 * Receives a content post's custom fields as a DataContract serializer reads them, with each
 * member bound to a key that begins with "Companion-". Every value arrives as a string, including
 * dates, flags, day counts and ID lists. Turning them into typed values, such as those in
 * CustomProperties, happens elsewhere. Translated titles and bodies come as one member per
 * language code. Only en, de, es, fr, ja, ru and zh-hans are bound, so keys for any other language
 * are not captured by this class. The same key strings are repeated as constants in
 * CompendiumCustomFields.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Evritra.PublishedContent.Model.Deserialized
{
    /// <summary>
    /// The contract name "Fields" with an empty namespace fixes the element name used when this
    /// object is read or written as XML.
    /// </summary>
    [DataContract(Name = "Fields", Namespace = "")]
    public class EvritraFields
    {
        [DataMember(Name = "Companion-AppTags", EmitDefaultValue = false)]
        public string AppTags { get; set; }

        [DataMember(Name = "Companion-ArticleTemplate", EmitDefaultValue = false)]
        public string ArticleTemplate { get; set; }

        [DataMember(Name = "Companion-Brand", EmitDefaultValue = false)]
        public string Brand { get; set; }

        [DataMember(Name = "Companion-DontShowOnTheseFamilies", EmitDefaultValue = false)]
        public string DontShowOnTheseFamilies { get; set; }

        /// <summary>
        /// Kept as raw text, and its date format is not checked here, whereas
        /// CustomProperties.ExpirationDate is a DateTime.
        /// </summary>
        [DataMember(Name = "Companion-ExpirationDate", EmitDefaultValue = false)]
        public string ExpirationDate { get; set; }

        [DataMember(Name = "Companion-Family", EmitDefaultValue = false)]
        public string Family { get; set; }

        /// <summary>
        /// A string, not a bool, so values that are not spelled as a boolean still deserialize
        /// without error.
        /// </summary>
        [DataMember(Name = "Companion-IsFeatured", EmitDefaultValue = false)]
        public string IsFeatured { get; set; }

        [DataMember(Name = "Companion-RestrictToTheseCountries", EmitDefaultValue = false)]
        public string RestrictToTheseCountries { get; set; }

        [DataMember(Name = "Companion-ShowEverywhereButTheseCountries", EmitDefaultValue = false)]
        public string ShowEverywhereButTheseCountries { get; set; }

        [DataMember(Name = "Companion-ShowXDaysAfterFirstBoot", EmitDefaultValue = false)]
        public string ShowXDaysAfterFirstBoot { get; set; }

        [DataMember(Name = "Companion-SubBrand", EmitDefaultValue = false)]
        public string SubBrand { get; set; }

        /// <summary>
        /// A single string, whereas CustomProperties.RelatedArticleIDs is a List&lt;Guid&gt;, so
        /// this text has to be split and parsed to fill that list.
        /// </summary>
        [DataMember(Name = "Companion-RelatedArticleIDs", EmitDefaultValue = false)]
        public string RelatedArticleIDs { get; set; }

        /// <summary>
        /// Each translated body and title key is a shared prefix followed by a language code, for
        /// example Companion-TranslatedBody- plus "de".
        /// </summary>
        [DataMember(Name = "Companion-TranslatedBody-en", EmitDefaultValue = false)]
        public string TranslatedBodyEn { get; set; }

        [DataMember(Name = "Companion-TranslatedBody-de", EmitDefaultValue = false)]
        public string TranslatedBodyDe { get; set; }

        [DataMember(Name = "Companion-TranslatedBody-es", EmitDefaultValue = false)]
        public string TranslatedBodyEs { get; set; }

        [DataMember(Name = "Companion-TranslatedBody-fr", EmitDefaultValue = false)]
        public string TranslatedBodyFr { get; set; }

        [DataMember(Name = "Companion-TranslatedBody-ja", EmitDefaultValue = false)]
        public string TranslatedBodyJa { get; set; }

        [DataMember(Name = "Companion-TranslatedBody-ru", EmitDefaultValue = false)]
        public string TranslatedBodyRu { get; set; }

        [DataMember(Name = "Companion-TranslatedBody-zh-hans", EmitDefaultValue = false)]
        public string TranslatedBodyZhHans { get; set; }

        [DataMember(Name = "Companion-TranslatedTitle-en", EmitDefaultValue = false)]
        public string TranslatedTitleEn { get; set; }

        [DataMember(Name = "Companion-TranslatedTitle-de", EmitDefaultValue = false)]
        public string TranslatedTitleDe { get; set; }

        [DataMember(Name = "Companion-TranslatedTitle-es", EmitDefaultValue = false)]
        public string TranslatedTitleEs { get; set; }

        [DataMember(Name = "Companion-TranslatedTitle-fr", EmitDefaultValue = false)]
        public string TranslatedTitleFr { get; set; }

        [DataMember(Name = "Companion-TranslatedTitle-ja", EmitDefaultValue = false)]
        public string TranslatedTitleJa { get; set; }

        [DataMember(Name = "Companion-TranslatedTitle-ru", EmitDefaultValue = false)]
        public string TranslatedTitleRu { get; set; }

        [DataMember(Name = "Companion-TranslatedTitle-zh-hans", EmitDefaultValue = false)]
        public string TranslatedTitleZhHans { get; set; }

        [DataMember(Name = "Companion-TargetAppVersion", EmitDefaultValue = false)]
        public string TargetAppVersion { get; set; }

        [DataMember(Name = "Companion-Toast", EmitDefaultValue = false)]
        public string Toast { get; set; }

        /// <summary>
        /// Only the English description key is bound, unlike titles and bodies, which have one
        /// member per language.
        /// </summary>
        [DataMember(Name = "Companion-TranslatedDescription-en", EmitDefaultValue = false)]
        public string Description { get; set; }

        [DataMember(Name = "Companion-CouponCode", EmitDefaultValue = false)]
        public string CouponCode { get; set; }

        /// <summary>
        /// The wire key is Companion-ExternalLink while the property is named ShopURL, so searching
        /// for the key text will not find this member by its name.
        /// </summary>
        [DataMember(Name = "Companion-ExternalLink", EmitDefaultValue = false)]
        public string ShopURL { get; set; }
    }
}
