using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Enum for new/edit/delete power agenda
    /// </summary>
    public enum PowerAgendaOpertionType
    {
        /// <summary>
        /// New power agenda.
        /// </summary>
        New = 0,

        /// <summary>
        /// Edit one power agenda.
        /// </summary>
        Edit = 1,

        /// <summary>
        /// Delete one power agenda.
        /// </summary>
        Delete = 2
    }
}
