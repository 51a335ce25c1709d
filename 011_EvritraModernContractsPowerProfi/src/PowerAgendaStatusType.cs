using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Enum for power agenda status, enabled/disabled.
    /// </summary>
    public enum PowerAgendaStatusType
    {
        /// <summary>
        /// Valid power agenda.
        /// </summary>
        Enabled = 0,

        /// <summary>
        /// Invalid power agenda.
        /// </summary>
        Disabled = 1
    }
}
