/*
 * Top-level payload that combines the SDK version, device, user and app info and a list of events,
 * each part serialized under its own Required rules. IsValid checks an instance in a fixed order
 * and returns false at the first problem, logging one warning that names it. It requires user info
 * with a user ID even though the JSON attribute leaves user_info optional.
 */
using System.Collections.Generic;
using System.Linq;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using Evritra.VantageService.Utilities;

namespace Features.Metrics.Models
{
    class LudpEvent : Serialization<LudpEvent>
    {
        [JsonProperty(PropertyName = "sdk_ver", Required = Required.Always)]
        public string SDKVersion { get; set; }

        [JsonProperty(PropertyName = "device_info", Required = Required.Always)]
        public DeviceInfo DInfo { get; set; }

        [JsonProperty(PropertyName = "user_info")]
        public UserInfo UInfo { get; set; }

        [JsonProperty(PropertyName = "app_info", Required = Required.Always)]
        public AppInfo AInfo { get; set; }

        [JsonProperty(PropertyName = "events", Required=Required.Always)]
        public IEnumerable<EventData> Events { get; set; }

        /// <summary>
        /// Not checked here: AppVersion, the individual device fields and Channel; those rely on
        /// the serializer's Required rules instead.
        /// </summary>
        public static bool IsValid(LudpEvent e)
        {
            if (e == null)
            {
                LogUtil.Logger.Warn("LUDP Event: event itself is null");
                return false;
            }
            if (e.DInfo == null)
            {
                LogUtil.Logger.Warn("LUDP Event: Device Info was null");
                return false;
            }
            if (e.AInfo == null || string.IsNullOrWhiteSpace(e.AInfo.AppID) || string.IsNullOrWhiteSpace(e.AInfo.AppName))
            {
                LogUtil.Logger.Warn($"LUDP Event: App Info was null ({e.AInfo == null}) or AppID ({e.AInfo?.AppID ?? "<NULL>"}) was empty/null or AppName ({e.AInfo?.AppName ?? "<NULL"}) was empty/null");
                return false;
            }
            if (e.UInfo == null || string.IsNullOrWhiteSpace(e.UInfo.UserID))
            {
                LogUtil.Logger.Warn("LUDP Event: User Info was null or User ID was null/empty");
                return false;
            }
            // Events is an IEnumerable, so this Any and the one below each enumerate it; a lazily
            // built sequence is evaluated twice.
            if (e.Events == null || !e.Events.Any())
            {
                LogUtil.Logger.Warn("LUDP Event: Events were null or there were none");
                return false;
            }
            if (e.Events.Any(x => string.IsNullOrWhiteSpace(x.EventName)))
            {
                LogUtil.Logger.Warn("LUDP Event: One of the events had a null/empty event name");
                return false;
            }

            return true;
        }
    }
}
