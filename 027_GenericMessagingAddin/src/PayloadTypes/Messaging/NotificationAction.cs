/*
 * Names a notification action, the notification id, its arguments and the plugin name, as JSON
 * keys or attributes of a NotificationAction XML root.
 */
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    [XmlRoot(ElementName = "NotificationAction", Namespace = null)]
    public sealed class NotificationAction : Serialization<NotificationAction>
    {
        [JsonProperty("notificationId")]
        [XmlAttribute(AttributeName = "notificationId")]
        public string NotificationID { get; set; }
        [JsonProperty("notificationArguments")]
        [XmlAttribute(AttributeName = "notificationArguments")]
        public string NotificationArguments { get; set; }      
        /// <summary>
        /// The property is PluginName, but the wire name is plugin in both formats.
        /// </summary>
        [JsonProperty("plugin")]
        [XmlAttribute(AttributeName = "plugin")]
        public string PluginName { get; set; }
    }
}
