/*
 * Describes which articles apply through seven lists: brands, countries, families, languages, Mtm
 * values, sub-brands and key-value tags. Each entry can mark its value as excluded instead of
 * included. Every list has two views: a serialized array named with a List suffix, and a List
 * property with a Collection suffix that holds the data and is not a data member. The array
 * getters and setters convert to and from that list, so code may work on either view. The nested
 * negatable types carry XmlSerializer attributes that put the exclude flag in an attribute and the
 * value in element text.
 */
namespace Evritra.PublishedContent.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
    using Evritra.PublishedContent.Services;

    /// <summary>
    /// The empty Namespace means the contract's members are written without an XML namespace.
    /// </summary>
    [DataContract(Name = "ArticleFilter", Namespace = "")]
    public sealed class ArticleFilter : IArticleAdvancedApplicabilityFilter
    {
        /// <summary>
        /// Each read copies BrandCollection into a new array, so edits to the returned array don't
        /// change the filter. While BrandCollection is null the read gives null, which is not
        /// written.
        /// </summary>
        [DataMember(Name = "BrandList", EmitDefaultValue = false)]
        public ArticleNegatableBrand[] BrandList
        {
            get
            {
                return this.BrandCollection?.ToArray();
            }

            set
            {
                // The setter copies the incoming array into a new list, so later edits to the
                // caller's array don't reach the filter. Assigning null clears the collection.
                this.BrandCollection = value == null ? null : new List<ArticleNegatableBrand>(value);
            }
        }

        /// <summary>
        /// Holds the data behind BrandList and is not serialized itself. Items added here appear in
        /// the next BrandList read, which is how code can build the filter without copying arrays.
        /// </summary>
        public List<ArticleNegatableBrand> BrandCollection
        {
            get;
            set;
        }

        /// <summary>
        /// Like BrandList, a read returns a fresh array, or null while CountryCollection is null,
        /// and a null value is not written.
        /// </summary>
        [DataMember(Name = "CountryList", EmitDefaultValue = false)]
        public ArticleNegatableString[] CountryList
        {
            get
            {
                return this.CountryCollection?.ToArray();
            }

            set
            {
                this.CountryCollection = value == null ? null : new List<ArticleNegatableString>(value);
            }
        }

        /// <summary>
        /// Backing list for CountryList. The same null and copy rules as the brand pair apply.
        /// </summary>
        public List<ArticleNegatableString> CountryCollection
        {
            get;
            set;
        }

        [DataMember(Name = "FamilyList", EmitDefaultValue = false)]
        public ArticleNegatableString[] FamilyList
        {
            get
            {
                return this.FamilyCollection?.ToArray();
            }

            set
            {
                this.FamilyCollection = value == null ? null : new List<ArticleNegatableString>(value);
            }
        }

        public List<ArticleNegatableString> FamilyCollection
        {
            get;
            set;
        }

        [DataMember(Name = "LangList", EmitDefaultValue = false)]
        public ArticleNegatableString[] LangList
        {
            get
            {
                return this.LangCollection?.ToArray();
            }

            set
            {
                this.LangCollection = value == null ? null : new List<ArticleNegatableString>(value);
            }
        }

        public List<ArticleNegatableString> LangCollection
        {
            get;
            set;
        }

        /// <summary>
        /// MtmList and its collection follow the same array and list pattern, with plain string
        /// entries that each carry an exclude flag.
        /// </summary>
        [DataMember(Name = "MtmList", EmitDefaultValue = false)]
        public ArticleNegatableString[] MtmList
        {
            get
            {
                return this.MtmCollection?.ToArray();
            }

            set
            {
                this.MtmCollection = value == null ? null : new List<ArticleNegatableString>(value);
            }
        }

        public List<ArticleNegatableString> MtmCollection
        {
            get;
            set;
        }

        [DataMember(Name = "SubBrandList", EmitDefaultValue = false)]
        public ArticleNegatableString[] SubBrandList
        {
            get
            {
                return this.SubBrandCollection?.ToArray();
            }

            set
            {
                this.SubBrandCollection = value == null ? null : new List<ArticleNegatableString>(value);
            }
        }

        public List<ArticleNegatableString> SubBrandCollection
        {
            get;
            set;
        }

        /// <summary>
        /// Tags differ from the other lists because each entry pairs a key with a value, so TagList
        /// holds ArticleNegatableKeyValuePair items.
        /// </summary>
        [DataMember(Name = "TagList", EmitDefaultValue = false)]
        public ArticleNegatableKeyValuePair[] TagList
        {
            get
            {
                return this.TagCollection?.ToArray();
            }

            set
            {
                this.TagCollection = value == null ? null : new List<ArticleNegatableKeyValuePair>(value);
            }
        }

        public List<ArticleNegatableKeyValuePair> TagCollection
        {
            get;
            set;
        }

        /// <summary>
        /// This is shaped for XmlSerializer as an element with an exclude attribute and the brand
        /// as text. The parameterless constructor gives an included Evritra.
        /// </summary>
        public sealed class ArticleNegatableBrand
        {
            public ArticleNegatableBrand()
                : this(false, BrandType.Evritra)
            {
            }

            public ArticleNegatableBrand(bool exclude, BrandType brand)
            {
                this.Exclude = exclude;
                this.Value = brand;
            }

            /// <summary>
            /// The parameterless constructor sets this to false, so an element with no exclude
            /// attribute reads as an included brand.
            /// </summary>
            [XmlAttribute(AttributeName = "exclude")]
            public bool Exclude
            {
                get;
                set;
            }

            [XmlText]
            public BrandType Value
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Text-valued counterpart of ArticleNegatableBrand. The parameterless constructor gives an
        /// included, empty string.
        /// </summary>
        public sealed class ArticleNegatableString
        {
            public ArticleNegatableString()
                : this(false, string.Empty)
            {
            }

            public ArticleNegatableString(bool exclude, string stringValue)
            {
                this.Exclude = exclude;
                this.Value = stringValue;
            }

            [XmlAttribute(AttributeName = "exclude")]
            public bool Exclude
            {
                get;
                set;
            }

            [XmlText]
            public string Value
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Here the element text is the key and the value sits in a value attribute. For example,
        /// an element with exclude="true", value="x" and text k gives Exclude true, Key k and Value
        /// x.
        /// </summary>
        public sealed class ArticleNegatableKeyValuePair
        {
            /// <summary>
            /// Unlike the other negatable types, the parameterless constructor leaves Key null and
            /// sets only Value to an empty string.
            /// </summary>
            public ArticleNegatableKeyValuePair()
                : this(false, null, string.Empty)
            {
            }

            public ArticleNegatableKeyValuePair(bool exclude, string key, string negatableKeyValue)
            {
                this.Exclude = exclude;
                this.Value = negatableKeyValue;
                this.Key = key;
            }

            [XmlAttribute(AttributeName = "exclude")]
            public bool Exclude
            {
                get;
                set;
            }

            [XmlAttribute(AttributeName = "value")]
            public string Value
            {
                get;
                set;
            }

            [XmlText]
            public string Key
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Gives each member a lowercase XML name for XmlSerializer. For example, IdeaTab is
        /// written as idea-tab and NecConsumer as nec-consumer.
        /// </summary>
        public enum ArticleTargetBrand
        {
            [XmlEnum(Name = "other")]
            Other,
            [XmlEnum(Name = "evritra")]
            Evritra,
            [XmlEnum(Name = "think")]
            Think,
            [XmlEnum(Name = "idea")]
            Idea,
            [XmlEnum(Name = "idea-tab")]
            IdeaTab,
            [XmlEnum(Name = "nec-consumer")]
            NecConsumer,
            [XmlEnum(Name = "nec-commercial")]
            NecCommercial,
            [XmlEnum(Name = "medion")]
            Medion
        }
    }
}
