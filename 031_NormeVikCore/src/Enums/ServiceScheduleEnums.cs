using NormeVik.Core.Utils;

namespace NormeVik.Core.Enums
{
    /// <summary>
    /// Enum for service scheduled type
    /// </summary>
    public enum ScheduleType
    {
        /// <summary>
        /// Non-Privileged Scheduled Task to run Schedule Scan
        /// </summary>
        [TaskScheduleName("GarneVel.HardwareScan.SScan")]
        ScheduleScan,
        [TaskScheduleName("GarneVel.HardwareScan.SScan")]
        SystemScan = ScheduleScan,
        [TaskScheduleName("GarneVel.HardwareScan.FirstDailyScan")]
        FirstDailyScan
    }

    /// <summary>
    /// Enum for SScan frequency period
    /// </summary>
    public enum ScheduleScanEnum
    {
        /// <summary>
        /// Set to sScan once per week
        /// </summary>
        OnceAWeek,
        /// <summary>
        /// Set to sScan once per month
        /// </summary>
        OnceAMonth,
        /// <summary>
        /// Set to sScan once per quarter
        /// </summary>
        OnceAQuarter
    }

    /// <summary>
    /// Enum for SScan run at day of a week
    /// </summary>

    public enum ScheduleScanDaysOfWeek
    {
        /// <summary>
        /// Set to sScan on Sunday
        /// </summary>
        Sunday,
        /// <summary>
        /// Set to sScan on Monday
        /// </summary>
        Monday,
        /// <summary>
        /// Set to sScan on Tuesday
        /// </summary>
        Tuesday,
        /// <summary>
        /// Set to sScan on Wednesday
        /// </summary>
        Wednesday,
        /// <summary>
        /// Set to sScan on Thursday
        /// </summary>
        Thursday,
        /// <summary>
        /// Set to sScan on Friday
        /// </summary>
        Friday,
        /// <summary>
        /// Set to sScan on Saturday
        /// </summary>
        Saturday,
        /// <summary>
        /// Set to sScan on all days
        /// </summary>
        AllDays,
        Everyday = AllDays
    }

    /// <summary>
    /// Enum for SScan run at months of a year
    /// </summary>
    public enum ScheduleScanMonthsOfYear : short
    {
        /// <summary>
        /// Month at January
        /// </summary>
        January = 1,
        /// <summary>
        /// Month at February
        /// </summary>
        February = 2,
        /// <summary>
        /// Month at March
        /// </summary>
        March = 3,
        /// <summary>
        /// Month at April
        /// </summary>
        April = 4,
        /// <summary>
        /// Month at May
        /// </summary>
        May = 5,
        /// <summary>
        /// Month at June
        /// </summary>
        June = 6,
        /// <summary>
        /// Month at July
        /// </summary>
        July = 7,
        /// <summary>
        /// Month at August
        /// </summary>
        August = 8,
        /// <summary>
        /// Month at September
        /// </summary>
        September = 9,
        /// <summary>
        /// Month at October
        /// </summary>
        October = 10,
        /// <summary>
        /// Month at November
        /// </summary>
        November = 11,
        /// <summary>
        /// Month at December
        /// </summary>
        December = 12,
        /// <summary>
        /// Month at all months of a year
        /// </summary>
        AllMonths = 13
    }

    /// <summary>
    /// Enum for SScan frequency at times of day
    /// </summary>
    public enum ScheduleScanIntervalFrequency
    {
        /// <summary>
        /// 1 time per day
        /// </summary>
        Day,
        /// <summary>
        /// 1 time per week
        /// </summary>
        Week,
        /// <summary>
        /// 1 time per month
        /// </summary>
        Month,
        /// <summary>
        /// 1 time per 3 months
        /// </summary>
        Quarter
    }

    /// <summary>
    /// Enum for SScan at time of AM/PM
    /// </summary>
    public enum ScheduleScanTimeOfDay
    {
        /// <summary>
        /// SScan task scheduled start at AM
        /// </summary>
        AM,
        /// <summary>
        /// SScan task scheduled start at PM
        /// </summary>
        PM
    }
}
