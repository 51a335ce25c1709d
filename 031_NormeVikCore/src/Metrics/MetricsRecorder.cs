/*
 * Each send method builds an event through EventFactory, logs it as indented JSON, passes it to
 * the telemetry client under a fixed event name, and returns it. Both methods catch every
 * exception, log only its message, and return null. A caller therefore learns of a failure only
 * from the null result.
 */
using Evritra.VantageService.Utilities;
using System;

namespace NormeVik.Core.Metrics
{
    public class MetricsRecorder : IMetricsRecorder
    {
        private readonly ITelemetryLoggerWrapper _telemetryClient;

        /// <summary>
        /// Creates a concrete TelemetryLoggerWrapper, which builds its logger immediately.
        /// </summary>
        public MetricsRecorder()
        {
            this._telemetryClient = new TelemetryLoggerWrapper();
        }

        /// <summary>
        /// Accepts any client implementation. A null client is not rejected; each send then throws
        /// inside its try and returns null.
        /// </summary>
        public MetricsRecorder(ITelemetryLoggerWrapper telemetryClient)
        {
            this._telemetryClient = telemetryClient;
        }

        public GenericActionEvent SendGenericActionMetricsData(string taskName, string type, string data)
        {
            try
            {
                var genericActionEvent = EventFactory.CreateGenericActionEvent(taskName, type, data);

                LogUtil.Logger.Info("GenericActionEvent: " + genericActionEvent.ToIntentedJson());
                // "GenericAction" is the event name the telemetry client receives; the payload is
                // the whole event object.
                this._telemetryClient.LogEvent("GenericAction", genericActionEvent);
                LogUtil.Logger.Info("The metric was sent!");
                return genericActionEvent;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception in SendMetricsData: " + e.Message);
                return null;
            }
        }

        public TaskActionEvent SendTaskActionMetricsData(string taskName, string taskResult, string taskCount = "1", string taskParm = null, string taskDuration = "0")
        {
            try
            {
                var taskActionEvent = EventFactory.CreateTaskActionEvent(taskName, taskResult, taskCount, taskParm, taskDuration);

                LogUtil.Logger.Info("SendTaskActionMetricsData: " + taskActionEvent.ToIntentedJson());
                // "TaskAction" names this event kind for the telemetry client.
                this._telemetryClient.LogEvent("TaskAction", taskActionEvent);
                LogUtil.Logger.Info("The metric was sent!");
                return taskActionEvent;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception in SendTaskActionMetricsData: " + e.Message);
                return null;
            }
        }
    }
}
