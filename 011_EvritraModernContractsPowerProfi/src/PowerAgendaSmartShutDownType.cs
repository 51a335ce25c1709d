using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Enum for power agenda smart shut down setting.
    /// </summary>
    public enum PowerAgendaSmartShutDownType
    {
        /// <summary>
        /// Enable smart shut down.
        /// </summary>
        Yes = 0,

        /// <summary>
        /// Disable smart shut down.
        /// </summary>
        No = 1
    }
}
