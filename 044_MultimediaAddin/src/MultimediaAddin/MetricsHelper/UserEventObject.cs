/*
 * Holds one telemetry event as a mutable record of name, payload object and user SID. The
 * constructors default the SID, and with no arguments also the name, to an empty string, and EData
 * to null.
 */
namespace MultimediaAddin.MetricsHelper
{
    public sealed class UserEventObject
    {
        /// <summary>
        /// An instance built with this constructor keeps its empty name, which EventLogger.Log
        /// rejects unless EventName is set later.
        /// </summary>
        public UserEventObject()
        {
            EventName = "";
            EData = null;
            UserSid = "";
        }

        public UserEventObject(string eventName, object eData)
        {
            EventName = eventName;
            EData = eData;
            UserSid = "";
        }

        public UserEventObject(string eventName, object eData, string userSid)
        {
            EventName = eventName;
            EData = eData;
            UserSid = userSid;
        }

        public string EventName { get; set; }
        public object EData { get; set; }
        public string UserSid { get; set; }
    }
}
