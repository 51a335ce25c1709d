/*
 * Agenda operations with explicit values: New 0, Edit 1, Delete 2.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PowerAgendaOpertionType
    {
        New = 0,

        Edit = 1,

        Delete = 2,
    }
}
