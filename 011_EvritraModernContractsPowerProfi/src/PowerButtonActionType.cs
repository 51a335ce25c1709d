using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Class for string of power button action.
    /// </summary>
    static class PowerButtonActionString
    {
        /// <summary>
        /// Each text equals its member name in PowerButtonActionType. PowerProfileResponse writes
        /// the button action with ToString() and reads it back by the XmlEnum name, and the round
        /// trip depends on the two matching.
        /// </summary>
        public const string DoNothing = @"DoNothing";
        public const string Sleep = @"Sleep";
        public const string Hibernate = @"Hibernate";
        public const string Shutdown = @"Shutdown";
        public const string PowerOffDisplay = @"PowerOffDisplay";
    }
    /// <summary>
    /// Enum of power button action type.
    /// </summary>
    public enum PowerButtonActionType
    {
        /// <summary>
        /// Do nothing.
        /// </summary>
        [XmlEnum(Name = PowerButtonActionString.DoNothing)]
        DoNothing = 0,

        /// <summary>
        /// Enter sleeping state.
        /// </summary>
        [XmlEnum(Name = PowerButtonActionString.Sleep)]
        Sleep = 1,

        /// <summary>
        /// Enter hibernate state.
        /// </summary>
        [XmlEnum(Name = PowerButtonActionString.Hibernate)]
        Hibernate = 2,

        /// <summary>
        /// Perform system shut down process.
        /// </summary>
        [XmlEnum(Name = PowerButtonActionString.Shutdown)]
        Shutdown = 3,

        /// <summary>
        /// Turn off the display.
        /// </summary>
        [XmlEnum(Name = PowerButtonActionString.PowerOffDisplay)]
        PowerOffDisplay = 4
    }
}
