using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Evritra.CertificateValidation
{
    /// <summary>Checks the enveloped XML signature of a document and the certificate that made it.</summary>
    public class XMLFileValidator
    {
        public TrustStatus GetTrustStatus(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return TrustStatus.FileNotFound;
            var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            try
            {
                doc.Load(filePath);
            }
            catch (Exception)
            {
                return TrustStatus.Error;
            }
            return GetTrustStatus(doc);
        }

        public TrustStatus GetTrustStatus(XmlDocument doc)
        {
            var signatures = doc?.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures == null || signatures.Count != 1)
                return TrustStatus.NotSigned;
            try
            {
                var signed = new SignedXml(doc);
                signed.LoadXml((XmlElement)signatures[0]);
                foreach (var clause in signed.KeyInfo)
                {
                    if (clause is KeyInfoX509Data data && data.Certificates.Count > 0)
                    {
                        var cert = (X509Certificate2)data.Certificates[0];
                        return signed.CheckSignature(cert, true) && SignerCheck.IsPublisherCertificate(cert)
                            ? TrustStatus.Trusted : TrustStatus.NotTrusted;
                    }
                }
                return TrustStatus.NotTrusted;
            }
            catch (Exception)
            {
                return TrustStatus.Error;
            }
        }
    }
}
