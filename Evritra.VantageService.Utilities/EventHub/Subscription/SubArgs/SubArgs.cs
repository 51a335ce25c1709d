using System;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs
{
    public class ScheduleSubArgs : Serialization<ScheduleSubArgs>
    {
        [JsonProperty("schedules")]
        public ScheduleSubscription[] Schedules { get; set; }
    }

    public class ProcessMonitorSubArgs : Serialization<ProcessMonitorSubArgs>
    {
        [JsonProperty("apps")]
        public ProcessMonitorSubscription[] Apps { get; set; }
    }

    public enum ScheduleTypes
    {
        Once,
        Daily,
        Weekly,
        Monthly,
    }

    [Flags]
    public enum MonthsOfYear
    {
        None = 0,
        January = 1 << 0,
        February = 1 << 1,
        March = 1 << 2,
        April = 1 << 3,
        May = 1 << 4,
        June = 1 << 5,
        July = 1 << 6,
        August = 1 << 7,
        September = 1 << 8,
        October = 1 << 9,
        November = 1 << 10,
        December = 1 << 11,
        All = (1 << 12) - 1,
    }

    [Flags]
    public enum DaysOfWeek
    {
        None = 0,
        Sunday = 1 << 0,
        Monday = 1 << 1,
        Tuesday = 1 << 2,
        Wednesday = 1 << 3,
        Thursday = 1 << 4,
        Friday = 1 << 5,
        Saturday = 1 << 6,
        All = (1 << 7) - 1,
    }

    /// <summary>
    /// When a scheduled task runs, in the task scheduler's terms: StartBoundary is the first run
    /// (date and time text), RandomDelay a time span text such as "00:00:00".
    /// </summary>
    public class ScheduleTrigger
    {
        [JsonProperty("type")]
        public ScheduleTypes Type { get; set; }

        [JsonProperty("startBoundary")]
        public string StartBoundary { get; set; }

        [JsonProperty("randomDelay")]
        public string RandomDelay { get; set; }

        [JsonProperty("endBoundary")]
        public string EndBoundary { get; set; }

        [JsonProperty("interval")]
        public short? Interval { get; set; }

        [JsonProperty("daysOfWeek")]
        public DaysOfWeek DaysOfWeek { get; set; }

        [JsonProperty("daysOfMonth")]
        public int[] DaysOfMonth { get; set; }

        [JsonProperty("monthsOfYear")]
        public MonthsOfYear MonthsOfYear { get; set; }

        /// <summary>The first run as a time (StartBoundary read).</summary>
        [JsonIgnore]
        public DateTime TriggerTime => DateTime.Parse(StartBoundary, System.Globalization.CultureInfo.InvariantCulture);

        public static ScheduleTrigger CreateDailyTrigger(string startBoundary, string randomDelay, short? daysInterval)
        {
            return new ScheduleTrigger { Type = ScheduleTypes.Daily, StartBoundary = startBoundary, RandomDelay = randomDelay, Interval = daysInterval };
        }

        public static ScheduleTrigger CreateWeeklyTrigger(string startBoundary, string randomDelay, DaysOfWeek daysOfWeek, short? weeksInterval, string endBoundary)
        {
            return new ScheduleTrigger
            {
                Type = ScheduleTypes.Weekly,
                StartBoundary = startBoundary,
                RandomDelay = randomDelay,
                DaysOfWeek = daysOfWeek,
                Interval = weeksInterval,
                EndBoundary = endBoundary,
            };
        }

        public static ScheduleTrigger CreateMonthlyTrigger(int[] daysOfMonth, string startBoundary, string randomDelay, MonthsOfYear monthsOfYear)
        {
            return new ScheduleTrigger
            {
                Type = ScheduleTypes.Monthly,
                DaysOfMonth = daysOfMonth,
                StartBoundary = startBoundary,
                RandomDelay = randomDelay,
                MonthsOfYear = monthsOfYear,
            };
        }
    }

    /// <summary>
    /// A named scheduled task; its runs arrive as ScheduleEventArgs with this TaskName.
    /// </summary>
    public class ScheduleSubscription
    {
        [JsonProperty("taskName")]
        public string TaskName { get; set; }

        [JsonProperty("triggers")]
        public ScheduleTrigger[] Triggers { get; set; }
    }

    /// <summary>
    /// A watched process; its starts and ends arrive as ProcessMonitorEventArgs.
    /// </summary>
    public class ProcessMonitorSubscription
    {
        [JsonProperty("friendlyName")]
        public string FriendlyName { get; set; }

        [JsonProperty("pathPattern")]
        public string PathPattern { get; set; }

        [JsonProperty("triggers")]
        public ProcMonitorTrigger[] Triggers { get; set; }
    }
}
