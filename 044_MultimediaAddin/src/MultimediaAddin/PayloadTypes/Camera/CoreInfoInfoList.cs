/*
 * Defines the InfoList element, which carries a Name attribute and repeated unqualified Item
 * children. Unlike CoreInfo's list, itemField starts null when the object is constructed.
 */
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MultimediaAddin.PayloadTypes.Camera
{
    public class CoreInfoInfoList
    {
        private List<CoreInfoInfoListItem> itemField;

        private string nameField;

        /// <summary>
        /// No list wrapper is written, so each entry appears directly as an Item element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Item", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public List<CoreInfoInfoListItem> Item
        {
            get { return itemField; }
            set { itemField = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get { return nameField; }
            set { nameField = value; }
        }
    }
}
