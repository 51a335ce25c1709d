using System.Xml;

namespace Evritra.Modern.Notifications.Toast.Templates
{
    public interface IToastTemplate
    {
        XmlDocument GetXml();
    }

    /// <summary>A toast whose whole XML the caller wrote.</summary>
    public class CustomToastXmlTemplate : IToastTemplate
    {
        private readonly XmlDocument _xml;

        public CustomToastXmlTemplate(XmlDocument xml)
        {
            _xml = xml;
        }

        public XmlDocument GetXml()
        {
            return _xml;
        }
    }
}
