/*
 * Fills placeholders in a message's TemplateData. Each substitution key is matched as a %key%
 * token, and the [SerialNumber] and [FamilyName] tokens take their values from the machine
 * information. Matching ignores case, and every inserted value is HTML-encoded first.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Services.Repositories.Resources;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.StringUtil;

#endregion

namespace GenericMessagingAddin.Services.Transform
{
    public static class MessageResourceModifier
    {
        private const string SerialNumberPlaceHolder = "[SerialNumber]";
        private const string FamilyNamePlaceHolder = "[FamilyName]";

        /// <summary>
        /// Returns false and logs the error when anything throws, such as a null key, or a null
        /// machineInfo while a machine placeholder is present. Replacements made before the error
        /// stay in message.TemplateData.
        /// </summary>
        public static bool ResolveResource(IEnumerable<ResourceItem> substitutions, Message message, MachineInformation machineInfo )
        {
            try
            {
                if (substitutions != null && substitutions.Any())
                {
                    foreach (var item in substitutions)
                    {
                        var token = item.Key;
                        // Keys already wrapped in percent signs are used as given and all others
                        // are wrapped, so a key Name and a key %Name% both replace %Name%.
                        if (token.StartsWith("%", StringComparison.InvariantCultureIgnoreCase) &&
                            token.EndsWith("%", StringComparison.InvariantCultureIgnoreCase))
                            message.TemplateData = ReplaceString(message.TemplateData, token ?? "", item.Value);
                        else
                            message.TemplateData = ReplaceString(message.TemplateData, "%" + item.Key + "%", item.Value);
                    }
                }

                if (message.TemplateData.Contains(SerialNumberPlaceHolder, StringComparison.InvariantCultureIgnoreCase))
                {
                    message.TemplateData = ReplaceString(message.TemplateData, SerialNumberPlaceHolder, machineInfo.SerialNumber);
                }

                if (message.TemplateData.Contains(FamilyNamePlaceHolder, StringComparison.InvariantCultureIgnoreCase))
                {
                    message.TemplateData = ReplaceString(message.TemplateData, FamilyNamePlaceHolder, machineInfo.Family);
                }

                Logger.Info("MessageResourceModifier: Successfully resolve resources.");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(
                    "MessageResourceModifier: Exception while resolving resource for message. ErrMsg: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Escapes the match text so brackets and percent signs are treated literally, then
        /// replaces every occurrence regardless of case. For example, matching %name% with value
        /// A&amp;B turns "Hi %NAME%" into "Hi A&amp;amp;B".
        /// </summary>
        private static string ReplaceString(string sourceString, string matchString, string replaceWith)
        {
            var safeReplaceWith = HttpUtility.HtmlEncode(replaceWith);
            var result = Regex.Replace(sourceString, Regex.Escape(matchString), safeReplaceWith, RegexOptions.IgnoreCase);
            return result;
        }
    }
}
