/// <summary>
/// Namespace of the addin
/// </summary>
namespace DraveNix.Entry
{
    public class EventFactory
    {
        /// <summary>
        /// Bundles the five task strings into an anonymous object whose property names match the
        /// parameter names.
        /// </summary>
        public static object CreateEvent(string taskname,string taskcount, string taskparm, string taskresult, string taskduration)
        {
            return new { taskname, taskcount, taskparm, taskresult, taskduration };
        }
    }
}
