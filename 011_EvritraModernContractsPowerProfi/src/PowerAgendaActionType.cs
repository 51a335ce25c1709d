using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Enum for power agenda action type.
    /// </summary>
    public enum PowerAgendaActionType
    {
        /// <summary>
        /// Switch power plan.
        /// </summary>
        SwitchPowerPlan = 0,

        /// <summary>
        /// Set monitor brightness.
        /// </summary>
        SetMonitorBrightness = 1,

        /// <summary>
        /// Shut down system.
        /// </summary>
        ShutDown = 2,

        /// <summary>
        /// Turn off the display.
        /// </summary>
        IdleMonitor = 3
    }
}
