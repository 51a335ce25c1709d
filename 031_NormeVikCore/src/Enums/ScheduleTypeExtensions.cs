using System.Reflection;
using NormeVik.Core.Utils;

namespace NormeVik.Core.Enums
{
    /// <summary>
    /// Reads the TaskScheduleNameAttribute on each ScheduleType member to get the task scheduler
    /// name.
    /// </summary>
    public static class ScheduleTypeExtensions
    {
        /// <summary>
        /// Get the task scheduler name from a schedule type
        /// </summary>
        /// <param name="taskScheduleType">The task schedule type</param>
        /// <returns>The name associated with the schedule type</returns>
        public static string ToTaskSchedulerName(this ScheduleType taskScheduleType)
        {
            // A value outside the declared members has no matching field, so an empty name is
            // returned instead.
            FieldInfo field = taskScheduleType.GetType().GetField(taskScheduleType.ToString());
            if (field == null)
                return string.Empty;
            var attributes = field.GetCustomAttributes(typeof(TaskScheduleNameAttribute), false);
            // Every declared member must carry the attribute; a member without it makes
            // attributes[0] throw.
            return ((TaskScheduleNameAttribute)attributes[0]).TaskScheduleName;
        }
    }
}
