/*
 * Models a three-level key/value structure for JSON. The outer object holds a list of groups, and
 * each group holds a list of key/value string pairs. Only the outer list has an explicit JSON
 * name; the inner members serialize under their property names Item, Key and Value.
 */
using Evritra.Multimedia.PayloadTypes;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evritra.Modern.Plugins.Core.PicoProjectorPlugin
{
	[ExcludeFromCodeCoverage]
	public class PicoPJStatusDictionary
    {
        private List<PicoPJStatusDictionaryKeyValueList> itemsField;

        /// <summary>
        /// Pre-creates the list so a new dictionary serializes as an empty array rather than null,
        /// until the setter replaces it.
        /// </summary>
        public PicoPJStatusDictionary()
        {
            this.itemsField = new List<PicoPJStatusDictionaryKeyValueList>();
        }

        /// <summary>
        /// Appears in JSON as KeyValueList instead of Items.
        /// </summary>
        [JsonProperty("KeyValueList")]
        public List<PicoPJStatusDictionaryKeyValueList> Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }
    }

    public class PicoPJStatusDictionaryKeyValueList
    {
        private List<PicoPJStatusDictionaryKeyValueListItem> itemField;

        /// <summary>
        /// Starts with an empty list, like the outer class, so Item is null only if a caller
        /// assigns null.
        /// </summary>
        public PicoPJStatusDictionaryKeyValueList()
        {
            itemField = new List<PicoPJStatusDictionaryKeyValueListItem>();
        }

		public List<PicoPJStatusDictionaryKeyValueListItem> Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }
    }

    /// <summary>
    /// Has no constructor, so Key and Value stay null until set.
    /// </summary>
    public class PicoPJStatusDictionaryKeyValueListItem
    {
        private string keyField;

        private string valueField;

		public string Key
        {
            get
            {
                return this.keyField;
            }
            set
            {
                this.keyField = value;
            }
        }

        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
}
