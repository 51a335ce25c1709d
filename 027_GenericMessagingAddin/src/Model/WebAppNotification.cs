/*
 * Represents one notification-center entry and builds it from an add-notification request, a
 * messaging toast, an in-app promotional toast or a database row. The toast-based factories
 * deserialize the message's XML template into a Toast, then derive the title, description, image
 * and a serialized actions array from it. Timestamp drives expiry, and the promotional factory
 * shifts it so that expiry lands on the display end date. LastUpdateTime defaults to Timestamp
 * whenever no separate value is given.
 */
namespace GenericMessagingAddin.Model
{
    using GenericMessagingAddin.PayloadTypes.NotificationCenterContract;
    using GenericMessagingAddin.Services.Repositories.NotificationCenter;
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Evritra.VantageService.Utilities.Util;
    using Newtonsoft.Json;
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using Evritra.VantageService.Utilities.LogUtil;

    public class WebAppNotification : Serialization<WebAppNotification>, WebAppNotificationRequest
    {
        /// <summary>
        /// The constructor is private, so instances come only from the static factories. A
        /// lastUpdateTime of 0 means "not set" and copies timestamp.
        /// </summary>
        private WebAppNotification(int? id, Guid messageId, string title, string content, string initiative, long timestamp, bool read,
            string launch, string image = null, Constants.WebAppNotificationMessageType messageType = Constants.WebAppNotificationMessageType.OnlyText,
            string category = null, long lastUpdateTime = 0)
        {
            Id = id;
            MessageId = messageId;
            Title = title;
            Content = content;
            Initiative = initiative;
            Timestamp = timestamp;
            Read = read;
            Launch = launch;
            Image = image;
            MessageType = messageType;
            Category = category;
            LastUpdateTime = lastUpdateTime == 0 ? timestamp : lastUpdateTime;
        }

        /// <summary>
        /// Id is the database row key and is left out of JSON; clients see MessageId under "id"
        /// instead.
        /// </summary>
        [JsonIgnore]
        public int? Id { get; set; }

        [JsonProperty("id")]
        public Guid MessageId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("initiative")]
        public string Initiative { get; set; }

        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty("read")]
        public bool Read { get; set; }

        /// <summary>
        /// Launch already holds a JSON array string, so it is emitted as a string value under
        /// "actions", not as a nested array.
        /// </summary>
        [JsonProperty("actions")]
        public string Launch { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }

        [JsonProperty("type")]
        public Constants.WebAppNotificationMessageType MessageType { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("lastUpdateTime")]
        public long LastUpdateTime { get; set; }

        /// <summary>
        /// The request's actions are serialized into Launch, and the timestamp is the current UTC
        /// time in Unix seconds; no image or category is set.
        /// </summary>
        public static WebAppNotification FromAddNotificationRequest(AddNotificationRequest request)
        {
            return new WebAppNotification(null, request.Id, request.Title, request.Content, request.Initiative, DateTimeOffset.UtcNow.ToUnixTimeSeconds(), false,
              Newtonsoft.Json.JsonConvert.SerializeObject(request.Actions), null, Constants.WebAppNotificationMessageType.OnlyText, null, 0);
        }

        public static WebAppNotification FromMessage(Message message)
        {
            var toast = GetTemplateDataXml(message.TemplateData);
            var firstTexts = toast.Visual.Binding.Texts.FirstOrDefault();
            // The description is the second text when there are at least two; otherwise it is the
            // subgroup text, which is null if either level is missing. With no texts at all, the
            // title is null.
            var description = toast.Visual.Binding.Texts.Count >= 2 ? toast.Visual.Binding.Texts.ElementAt(1) : toast.Visual.Binding.Group?.SubGroup?.Text;
            var timeStamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return new WebAppNotification(null, message.Id, firstTexts, description,
              message.Initiative, timeStamp, false, SetLaunch(toast), null,
              Constants.WebAppNotificationMessageType.OnlyText, message.Category, 0);
        }

        public static WebAppNotification FromInappPromoMessage(Message message)
        {
            var toast = GetTemplateDataXml(message.TemplateData);
            // A promotion needs at least one text and one image; otherwise null is returned, and
            // callers must handle that.
            if (toast.Visual.Binding.Texts.Count < 1)
                return null;
            if (toast.Visual.Binding.Images.Count < 1)
                return null;

            var texts = toast.Visual.Binding.Texts.FirstOrDefault();
            var img = toast.Visual.Binding.Images.FirstOrDefault();
            var createTime = DateTimeOffset.UtcNow;
            var timeStamp = createTime.ToUnixTimeSeconds();
            var expiryTime = timeStamp;
            // Timestamp is set to 30 days before the parsed end date, so IsExpired turns true at
            // that date. For example, an end date 40 days ahead gives a Timestamp 10 days ahead,
            // and that passes the 30-day limit 40 days from now. A missing or unparseable date
            // leaves Timestamp at now.
            if (!string.IsNullOrEmpty(message.DisplayEndDate))
            {
                DateTimeOffset endTime;
                if (DateTimeOffset.TryParse(message.DisplayEndDate, out endTime))
                {
                    endTime = endTime.Subtract(new TimeSpan(30, 0, 0, 0));
                    expiryTime = endTime.ToUnixTimeSeconds();
                }
            }
            // Content is empty, and the real creation time goes into LastUpdateTime because
            // Timestamp may have been shifted.
            return new WebAppNotification(null, message.Id, texts, string.Empty, message.Initiative, expiryTime, false, SetLaunch(toast),
                img.Url, Constants.WebAppNotificationMessageType.OnlyImage, message.Category, timeStamp);
        }

        /// <summary>
        /// Every named column must exist, or the indexer throws. Convert.ToString turns DBNull into
        /// an empty string, and the LastUpdateTime check below relies on that to fall back to the
        /// timestamp.
        /// </summary>
        public static WebAppNotification FromDataRow(DataRow row)
        {
            var id = Convert.ToInt32(row["Id"]);
            var messageId = new Guid(Convert.ToString(row["MessageID"]));
            var title = Convert.ToString(row["Title"]);
            var content = Convert.ToString(row["Content"]);
            var initiative = Convert.ToString(row["Initiative"]);
            var timestamp = Convert.ToInt64(row["TimeStamp"]);
            var read = Convert.ToBoolean(row["Read"]);
            var launch = Convert.ToString(row["Launch"]); ;
            var imageUrl = Convert.ToString(row["Image"]);
            var strmsgType = Convert.ToString(row["MessageType"]);
            var Messagetype = Constants.WebAppNotificationMessageType.OnlyText;
            // Only the stored text "2" maps to OnlyImage; any other value, including an empty one,
            // stays OnlyText.
            if (!string.IsNullOrEmpty(strmsgType) && strmsgType == "2")
            {
                Messagetype = Constants.WebAppNotificationMessageType.OnlyImage;
            }
            var category = Convert.ToString(row["Category"]);
            var LastUpdate = Convert.ToString(row["LastUpdateTime"]);
            var lastUpdateTime = timestamp;
            if (!string.IsNullOrEmpty(LastUpdate))
            {
                lastUpdateTime = Convert.ToInt64(row["LastUpdateTime"]);
            }
            return new WebAppNotification(id, messageId, title, content, initiative, timestamp, read, launch, imageUrl, Messagetype, category, lastUpdateTime);
        }

        public bool IsExpired()
        {
            // The check uses fractional days: a Timestamp 30 days and one second old is expired,
            // but one exactly 30 days old is not. A future Timestamp gives a negative span and is
            // not expired.
            var time = DateTimeOffset.FromUnixTimeSeconds(Timestamp);
            return (DateTimeOffset.UtcNow - time).TotalDays > 30;
        }

        /// <summary>
        /// The result is always a JSON array with one action. An empty or whitespace Launch yields
        /// a fixed background action. Otherwise Launch becomes the parameter, with ActivationType
        /// as the type when present or a type inferred by GetLaunchType.
        /// </summary>
        private static string SetLaunch(Toast templateData)
        {
            if (string.IsNullOrWhiteSpace(templateData.Launch))
            {
                return JsonConvert.SerializeObject(new[]
                {
                  new WebAppNotificationAction
                  {
                    Type="background",
                    Parameter="activationType=background"
                  }
                });
            }

            if (string.IsNullOrWhiteSpace(templateData.ActivationType))
            {
                return JsonConvert.SerializeObject(
                  new[]
                  {
                      new WebAppNotificationAction
                      {
                          Type=GetLaunchType(templateData.Launch),
                          Parameter =templateData.Launch
                      }
                  });
            }
            return JsonConvert.SerializeObject(
                new[]
                {
                  new WebAppNotificationAction
                  {
                      Type=templateData.ActivationType,
                      Parameter =templateData.Launch
                  }
                });
        }

        /// <summary>
        /// Returns "protocol" for anything that parses as an absolute URI and "background"
        /// otherwise; for example, "action=open" has no scheme and stays background. The catch only
        /// logs.
        /// </summary>
        private static string GetLaunchType(string launch)
        {
            var actionType = "background";
            try
            {
                Uri uriResult;
                if (Uri.TryCreate(launch, UriKind.Absolute, out uriResult))
                {
                    actionType = "protocol";
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Exception while GetLaunchType. ErrMsg: " + ex.Message);
            }
            return actionType;
        }

        /// <summary>
        /// Errors from malformed XML, and from a null string, are not caught here and propagate to
        /// the calling factory.
        /// </summary>
        private static Toast GetTemplateDataXml(string xml)
        {
            var serializer = new XmlSerializer(typeof(Toast));
            Toast result;
            using (TextReader reader = new StringReader(xml))
            {
                result = (Toast)serializer.Deserialize(reader);
            }
            return result;
        }
    }

    /// <summary>
    /// Defines one entry in the serialized actions array: a type plus its parameter, which is
    /// written under "param".
    /// </summary>
    public class WebAppNotificationAction : Serialization<WebAppNotificationAction>
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("param")]
        public string Parameter { get; set; }
    }
}
