using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Enum for power agenda weekly day type.
    /// </summary>
    public enum PowerAgendaWeeklyDayType
    {
        /// <summary>
        /// Select Monday.
        /// </summary>
        Monday = 0,

        /// <summary>
        /// Select Tuesday.
        /// </summary>
        Tuesday = 1,

        /// <summary>
        /// Select Wednesday.
        /// </summary>
        Wednesday = 2,

        /// <summary>
        /// Select Thursday.
        /// </summary>
        Thursday = 3,

        /// <summary>
        /// Select Friday.
        /// </summary>
        Friday = 4,

        /// <summary>
        /// Select Saturday.
        /// </summary>
        Saturday = 5,

        /// <summary>
        /// Select Sunday.
        /// </summary>
        Sunday = 6
    }
}
