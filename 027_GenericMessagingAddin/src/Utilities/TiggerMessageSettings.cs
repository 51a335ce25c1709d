/*
 * Loads, once on the first use of the singleton, a list of allowed message ids from the
 * "NoNeedQueueMessageFilter" cloud setting, and answers whether a given message id is allowed.
 */
using System;
using System.Linq;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Utilities
{
    public class TiggerMessageSettings
    {
        public static TiggerMessageSettings Instance { get; } = new TiggerMessageSettings();

        /// <summary>
        /// Stays null until Initialize parses a nonblank setting.
        /// </summary>
        private TriigerMessageFilter _filter;

        private TiggerMessageSettings()
        {
            Initialize();
        }

        /// <summary>
        /// Returns true when a filter was loaded and its list is null or contains msgId. When no
        /// filter was loaded, the member access inside the try fails and the result is false, so
        /// every id is refused.
        /// </summary>
        public bool IsAllowed(Guid msgId)
        {
            try
            {
                if (_filter.MessageIdsAllowed == null || _filter.MessageIdsAllowed.Any(x => x == msgId))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(
                    "TriigerMessageFilter: GetSettingInAddinManifest for key NoNeedQueueMessageFilter failed for exception: " +
                    ex.Message);
            }

            return false;
        }

        private void Initialize()
        {
            try
            {
                if (AddinEnvironment.CloudSettings == null)
                {
                    AddinEnvironment.Setup("GenericMessagingAddin");
                }

                if (AddinEnvironment.CloudSettings != null)
                {
                    var filterString = AddinEnvironment.CloudSettings["NoNeedQueueMessageFilter"];
                    if (!string.IsNullOrWhiteSpace(filterString))
                    {
                        // A parse failure throws, is logged by the catch below, and leaves _filter
                        // null.
                        _filter = Serialization<TriigerMessageFilter>.FromJson(filterString);
                        LogUtil.Logger.Info("TriigerMessageFilter: filter created: " + _filter.ToIntentedJson());
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(
                    "TriigerMessageFilter: GetSettingInAddinManifest for key NoNeedQueueMessageFilter failed for exception: " +
                    ex.Message);
            }
        }

        private class TriigerMessageFilter : Serialization<TriigerMessageFilter>
        {
            /// <summary>
            /// A null array, as when the JSON lacks this property, means every id is allowed.
            /// </summary>
            [JsonProperty("MessageIdsAllowed")]
            public Guid[] MessageIdsAllowed { get; private set; }
        }
    }
}
