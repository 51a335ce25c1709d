/*
 * Agenda repeat frequency: Daily (0) or Weekly (1).
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PowerAgendaFrequencyType
    {
        Daily,

        Weekly,
    }
}
