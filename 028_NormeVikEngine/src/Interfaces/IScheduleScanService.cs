using Evritra.VantageService.Utilities.EventHub.EventArgs;


namespace NormeVik.Engine.Interfaces
{
    /// <summary>
    /// Schedule-scan operations that take a JSON payload and return their result as a string.
    /// </summary>
    public interface IScheduleScanService
    {
        /// <summary>
        /// Creates a schedule scan
        /// </summary>
        /// <param name="payload">schedule scan confifuration in json format</param>
        /// <returns>Status of create schedule operation in string format</returns>
        string CreateScheduleScan(string payload);

        /// <summary>
        /// Gets the schedule scan info
        /// </summary>
        /// <param name="payload">schedule scan confifuration in json format</param>
        /// <returns>List of schedule scan entries by Id</returns>
        string GetScheduleScanInfo(string payload);

        /// <summary>
        /// Deletes the schedule scan entry by Id
        /// </summary>
        /// <param name="payload">schedule scan confifuration in json format</param>
        /// <returns>Status of delete schedule operation in string format</returns>
        string DeleteScheduleScan(string payload);

        /// <summary>
        /// Deletes the schedule scan entries by Id from consumer
        /// </summary>
        /// <param name="eventArgs">app deployment argument passed in</param>
        /// <returns>Status of delete schedule operation in bool format</returns>

        bool DeleteScheduleScanFromConsumer(AppxDeploymentEventArgs eventArgs);
    }
}
