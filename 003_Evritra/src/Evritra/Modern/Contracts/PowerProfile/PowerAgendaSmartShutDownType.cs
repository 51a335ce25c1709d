/*
 * Smart-shutdown choice, with Yes as 0 and No as 1.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PowerAgendaSmartShutDownType
    {
        Yes,

        No,
    }
}
