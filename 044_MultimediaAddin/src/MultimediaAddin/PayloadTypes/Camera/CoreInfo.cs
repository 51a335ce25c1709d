/*
 * Defines the XmlSerializer model for the root element, which holds repeated InfoList children
 * with no wrapping element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace MultimediaAddin.PayloadTypes.Camera
{
    public class CoreInfo
    {
        private List<CoreInfoInfoList> itemsField;

        /// <summary>
        /// The list starts empty, so Items is non-null unless a caller assigns null.
        /// </summary>
        public CoreInfo()
        {
            this.itemsField = new List<CoreInfoInfoList>();
        }

        [XmlElement("InfoList", Form = XmlSchemaForm.Unqualified)]
        public List<CoreInfoInfoList> Items
        {
            get { return this.itemsField; }
            set { this.itemsField = value; }
        }
    }
}
