using System;
using System.IO;

namespace GenericMessagingAddin.Shared.Utilities
{
    /// <summary>
    /// The signature checks the shared library needs, handed in by the addin at start (the checks themselves live
    /// in the addin's certificate library). Unconfigured, nothing counts as signed.
    /// </summary>
    public static class ExternalSignatureValidator
    {
        private static Func<FileInfo, bool> _fileValidator;
        private static Func<FileInfo, bool> _xmlValidator;

        public static bool IsConfigured()
        {
            return _fileValidator != null && _xmlValidator != null;
        }

        public static void Configure(Func<FileInfo, bool> fileValidator, Func<FileInfo, bool> xmlValidator)
        {
            _fileValidator = fileValidator;
            _xmlValidator = xmlValidator;
        }

        public static bool IsFileSigned(FileInfo file)
        {
            return _fileValidator?.Invoke(file) == true;
        }

        public static bool IsXmlSigned(FileInfo file)
        {
            return _xmlValidator?.Invoke(file) == true;
        }
    }
}
