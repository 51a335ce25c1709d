/*
 * Yes/No strings, each equal to its identifier.
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    static class PwdOnStandbyResumString
    {
        public const string No = "No";
        public const string Yes = "Yes";
    }
}
