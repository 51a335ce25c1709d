namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Weekdays from Monday at 0 to Sunday at 6, unlike System.DayOfWeek, where Sunday is 0.
    /// </summary>
    public enum PowerAgendaWeeklyDayType
    {
        Monday,

        Tuesday,

        Wednesday,

        Thursday,

        Friday,

        Saturday,

        Sunday,
    }
}
