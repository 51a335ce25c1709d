/*
 * Agenda status, with Enabled as 0 and Disabled as 1.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PowerAgendaStatusType
    {
        Enabled,

        Disabled,
    }
}
