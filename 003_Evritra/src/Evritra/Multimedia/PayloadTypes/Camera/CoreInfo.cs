/*
 * XML model for a set of named info lists; each entry of Items is written as an InfoList element
 * directly under the root, with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evritra.Multimedia.PayloadTypes.Camera
{
    public class CoreInfo
    {
        private List<CoreInfoInfoList> itemsField;

        public CoreInfo()
        {
            this.itemsField = new List<CoreInfoInfoList>();
        }

        [XmlElement("InfoList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<CoreInfoInfoList> Items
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
}
