using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Enum for power agenda frequency type.
    /// </summary>
    public enum PowerAgendaFrequencyType
    {
        /// <summary>
        /// Occur daily.
        /// </summary>
        Daily = 0,

        /// <summary>
        /// Occur weekly.
        /// </summary>
        Weekly = 1
    }
}
