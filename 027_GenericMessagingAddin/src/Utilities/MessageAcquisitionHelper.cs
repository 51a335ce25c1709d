/*
 * Loads a built-in message for a message id. The first SLRecs kind that the settings agent matches
 * picks which resource is read, and that resource's JSON is deserialized into a Message.
 */
using System;
using GenericMessagingAddin.Model;
using Evritra.VantageService.Utilities.SerializeUtil;
using SLRecs;

namespace GenericMessagingAddin.Utilities
{
    class MessageAcquisitionHelper
    {
        public static Message GetMessageFromResource(Guid msgId)
        {
            string strContent = string.Empty;
            // Checks run in this order and the first match wins; an id that matches none leaves
            // the content empty.
            if (SLRecsSettingsAgent.GetInstance().IsSLRecsOnePageMessage(msgId))
            {
                strContent = ResourceLoader.GetInstance().GetSLRecsMessage("VantageSLRecsOnePage");
            }
            else if (SLRecsSettingsAgent.GetInstance().IsSLRecsTwoPageMessage(msgId))
            {
                strContent = ResourceLoader.GetInstance().GetSLRecsMessage("VantageSLRecs");
            }
            else if (SLRecsSettingsAgent.GetInstance().IsSLRecsOnePageWithoutVantageMessage(msgId))
            {
                strContent = ResourceLoader.GetInstance().GetSLRecsMessage("VantageSLRecsOnePageNoVantage");
            }

            // When no kind matches or the resource is empty, the method returns null without
            // deserializing.
            if (string.IsNullOrEmpty(strContent))
            {
                return null;
            }

            var msg = Serialization<Message>.FromJson(strContent);
            return msg;
        }
    }
}
