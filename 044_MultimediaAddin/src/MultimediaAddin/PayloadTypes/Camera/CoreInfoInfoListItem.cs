/*
 * Defines one Item element whose Key and Value are both written as XML attributes. An example is
 * an Item element with Key and Value attributes and no child content.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace MultimediaAddin.PayloadTypes.Camera
{
    public class CoreInfoInfoListItem
    {
        private string keyField;

        private string valueField;

        /// <summary>
        /// A null Key is omitted from the output rather than written as an empty attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Key
        {
            get
            {
                return keyField;
            }

            set
            {
                keyField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value
        {
            get
            {
                return valueField;
            }

            set
            {
                valueField = value;
            }
        }
    }
}
