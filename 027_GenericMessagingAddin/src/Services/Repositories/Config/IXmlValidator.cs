using System.Xml;

namespace GenericMessagingAddin.Services.Repositories.Config
{
    /// <summary>
    /// Validates an XML
    /// </summary>
    public interface IXmlValidator
    {
        /// <summary>
        /// Attempts to parse an xml string
        /// </summary>
        /// <param name="xml">The xml to parse</param>
        /// <returns>true if successfully parsed; otherwise false</returns>
        bool TryParseXml(string xml);

        /// <summary>
        /// Determines if an XML file is signed by checking the existence of the XmlDigitalSignature object
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        bool IsXmlSigned(string filePath);

        /// <summary>
        /// Determines if an XML file is signed by checking the existence of the XmlDigitalSignature object
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        bool IsXmlSigned(XmlDocument doc);
    }
}
