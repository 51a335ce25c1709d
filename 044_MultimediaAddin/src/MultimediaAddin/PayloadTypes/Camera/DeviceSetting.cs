/*
 * Defines a nested key/value dictionary for camera payloads: a list of named groups, each holding
 * key/value string pairs. The JSON keys are keyValueList, name, item, key and value. Constructors
 * create empty lists, so a new object serializes with empty arrays rather than null.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MultimediaAddin.PayloadTypes.Camera
{
    /// <summary>
    /// Camera response Class.
    /// </summary>
    public class  MmDictionary: Serialization<MmDictionary>
	{
		/// <summary>
		/// Backs keyValueList; the constructor fills this field through the property setter.
		/// </summary>
		private List<MmDictionaryKeyValueList> itemsField;
	
        public MmDictionary()
		{
			// Under Newtonsoft.Json's default object creation handling, deserializing adds the
			// incoming groups to this pre-made list; a JSON null replaces it with null.
			this.keyValueList = new List<MmDictionaryKeyValueList>();
		}

        /// <summary>
        /// Camera MmDictionaryKeyValueList field
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("keyValueList")]
		public List<MmDictionaryKeyValueList> keyValueList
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

    /// <summary>
    /// Camera response Class.
    /// </summary>
    public class  MmDictionaryKeyValueList
    {
        private List<MmDictionaryKeyValueListItem> itemField;
		
        private string nameField;
	
        public MmDictionaryKeyValueList()
		{
			// Same empty-list start as in MmDictionary, so a group with no items serializes as an
			// empty item array.
			this.item = new List<MmDictionaryKeyValueListItem>();
		}

        /// <summary>
        /// Camera item field
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("item")]
		public List<MmDictionaryKeyValueListItem> item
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

        /// <summary>
        /// Camera name field
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("name")]
		public string name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
    }

    /// <summary>
    /// Camera response Class. 
    /// </summary>
    public class  MmDictionaryKeyValueListItem
    {
        /// <summary>
        /// Both key and value stay null until set; nothing here checks or converts them.
        /// </summary>
        private string keyField;
		
        private string valueField;
        /// <summary>
        /// Camera key parameter
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("key")]
		public string key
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

        /// <summary>
        /// Camera value parameter
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute("value")]
		public string value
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
