/*
 * Wraps the two checks that config files must pass: that text parses as XML, and that a file or
 * loaded document carries a signature whose trust status is Honored. Each check logs and returns
 * false on any exception instead of throwing, so callers only receive true or false.
 */
namespace GenericMessagingAddin.Services.Repositories.Config
{
    using System;
    using System.Xml;

    using Evritra.CertificateValidation;
    using Evritra.VantageService.Utilities;

    public class XmlValidator : XmlDocument, IXmlValidator
    {
        /// <summary>
        /// Parses into a throwaway document only to test well-formedness; any exception, XML or
        /// otherwise, is logged and gives false.
        /// </summary>
        public bool TryParseXml(string xml)
        {
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);
                return true;
            }
            catch (XmlException e)
            {
                LogUtil.Logger.Error("XMLValidator : Exception while validating xml. ErrMsg:" + e.Message);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("XMLValidator : Exception while validating xml. ErrMsg:" + e.Message);
            }

            return false;
        }

        /// <summary>
        /// indicates a signed xml message
        /// </summary>
        /// <param name="filePath">filepath of an xml document</param>
        /// <returns>true implies signed as determined by validating certificate chain</returns>
        public bool IsXmlSigned(string filePath)
        {
            try
            {
                // A blank path returns false without running the validator.
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    var xmlFileValidator = new XMLFileValidator();
                    // Any trust status other than Honored counts as unsigned.
                    return xmlFileValidator.GetTrustStatus(filePath) == TrustStatus.Honored;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("XMLValidator: exception thrown trying to verify an XML file at " + filePath + " is signed. ErrMsg:" + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Checks a document already in memory, so the caller's loaded content is verified rather
        /// than the file; a null document gives false.
        /// </summary>
        public bool IsXmlSigned(XmlDocument doc)
        {
            try
            {
                if (doc != null)
                {
                    var xmlDocValidator = new XMLFileValidator();
                    return xmlDocValidator.GetTrustStatus(doc) == TrustStatus.Honored;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("XMLValidator: exception thrown trying to verify an XmlDocument object is signed. ErrMsg:" + e.Message);
            }

            return false;
        }
    }
}
