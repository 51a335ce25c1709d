/*
 * A single key/value pair written entirely as attributes, as in <Item Key="a" Value="b"/>. Both
 * strings start null, and a null one is left out of the XML.
 */
using Evritra.Multimedia.PayloadTypes;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evritra.Multimedia.PayloadTypes.Camera
{
	public class CoreInfoInfoListItem
    {
        private string keyField;

        private string valueField;

        [XmlAttribute]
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

        [XmlAttribute]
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
