/*
 * JSON model of named groups of key/value strings. MmDictionary holds a keyValueList array, each
 * group has a name and an item array, and each item has a key and a value. Every JSON name is set
 * explicitly in lower camel case and matches its property name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Evritra.Multimedia.PayloadTypes.Camera
{
    public class MmDictionary
    {
        private System.Collections.Generic.List<Evritra.Multimedia.PayloadTypes.Camera.MmDictionaryKeyValueList> itemsField;

        /// <summary>
        /// Starts with an empty group list, so reads of keyValueList never see null unless a caller
        /// sets it.
        /// </summary>
        public MmDictionary()
        {
            this.itemsField = new System.Collections.Generic.List<Evritra.Multimedia.PayloadTypes.Camera.MmDictionaryKeyValueList>();
        }

        [JsonProperty("keyValueList")]
        public System.Collections.Generic.List<Evritra.Multimedia.PayloadTypes.Camera.MmDictionaryKeyValueList> keyValueList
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

    public class MmDictionaryKeyValueList {
        
        private System.Collections.Generic.List<Evritra.Multimedia.PayloadTypes.Camera.MmDictionaryKeyValueListItem> itemField;
        
        /// <summary>
        /// The item list also starts empty, but name has no default and stays null.
        /// </summary>
        public MmDictionaryKeyValueList() {
            this.itemField = new System.Collections.Generic.List<Evritra.Multimedia.PayloadTypes.Camera.MmDictionaryKeyValueListItem>();
        }

        [Newtonsoft.Json.JsonProperty("item")]
        public System.Collections.Generic.List<Evritra.Multimedia.PayloadTypes.Camera.MmDictionaryKeyValueListItem> item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        private string nameField;

        [Newtonsoft.Json.JsonProperty("name")]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }

    /// <summary>
    /// Has no constructor, so key and value are null until set, and Newtonsoft writes them as JSON
    /// null by default.
    /// </summary>
    public class MmDictionaryKeyValueListItem {
        
        private string keyField;
        
        private string valueField;
        
        [Newtonsoft.Json.JsonProperty("key")]
        public string key {
            get {
                return this.keyField;
            }
            set {
                this.keyField = value;
            }
        }
        
        [Newtonsoft.Json.JsonProperty("value")]
        public string value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
