/*
 * One named group inside CoreInfo. Name becomes an XML attribute and each list entry becomes an
 * Item child element. No constructor pre-creates the list, so Item is null until it is assigned.
 */
using System.Collections.Generic;
using Evritra.Multimedia.PayloadTypes;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Evritra.Multimedia.PayloadTypes.Camera
{
	public class CoreInfoInfoList
    {
        private List<CoreInfoInfoListItem> itemField;

        [XmlElement("Item", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<CoreInfoInfoListItem> Item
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

        private string nameField;

        [XmlAttribute]
        public string Name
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
}
