namespace NormeVik.Core.Metrics
{
    /// <summary>
    /// IMetricsRecorder
    /// </summary>
    public interface IMetricsRecorder
    {
        /// <summary>
        /// Generate metrics events for sscan task schedule info for the CEIP
        /// </summary>
        GenericActionEvent SendGenericActionMetricsData(string taskName, string type, string data);

        /// <summary>
        /// Generate metrics events for sscan task schedule execution info for the CEIP
        /// </summary>
        TaskActionEvent SendTaskActionMetricsData(string taskName, string taskResult, string taskCount, string taskParm,string taskDuration);
    }
}
