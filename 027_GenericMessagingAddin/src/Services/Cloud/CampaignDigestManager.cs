/*
 * Fetches campaign messages from the UPE service through UpeAgent and keeps them as one flat
 * in-memory list. GetAllMessagesAsync goes to the network only on the first successful load or
 * when the machine-derived user data differs from the copy the user data manager last saved.
 * Otherwise it returns the cached list. After a fetch it writes the digest's tags into a registry
 * value under the current user. GetMessageAsync searches that same list by id. Errors are logged,
 * and the previous list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Settings;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using RenlaVan.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Microsoft.Win32;

namespace GenericMessagingAddin.Services.Cloud
{
    public class CampaignDigestManager : ICampaignDigestManager
    {
        private readonly IUserDataManager _userDataManager;
        private readonly IMachineInformationAgent _machineInfoAgent;
        /// <summary>
        /// Stays false until a digest with a non-null Campaigns list has been parsed, so every call
        /// keeps fetching until one succeeds, even when the user data is unchanged.
        /// </summary>
        private bool _messageFetched;
        /// <summary>
        /// Starts as an empty list, so callers get an empty sequence rather than null before the
        /// first successful fetch.
        /// </summary>
        private List<Message> _cachedMessages = new List<Message>();

        public CampaignDigestManager()
        {
            var container = InstanceContainer.GetInstance();
            _machineInfoAgent = container.Resolve<IMachineInformationAgent>();
            _userDataManager = new UserDataManagerBase(new RegistrySystem());
            _messageFetched = false;
        }

        public async Task<Message> GetMessageAsync(Guid msgId)
        {
            var msgs = await GetAllMessagesAsync();
            // Guid.Empty is excluded on purpose, so asking for Guid.Empty returns null even if a
            // message carries an empty id.
            return msgs?.FirstOrDefault(x => x.Id != Guid.Empty && x.Id == msgId);
        }

        /// <summary>
        /// Get all campaign messages
        /// </summary>
        public async Task<IEnumerable<Message>> GetAllMessagesAsync()
        {
            try
            {
                var newUserData = GetUserData();
                var isDataChanged = _userDataManager.IsUserDataModified(newUserData);
                Logger.Info($"IsUserDataModified: {isDataChanged}");
                // A fetch happens on any call before the first success, or whenever the user data
                // changed; in every other case the cached list is returned with no request.
                if (isDataChanged || !_messageFetched)
                {
                    var campaignMessageResponse = await UpeAgent.GetInstance().GetCampaignMessageResponseAsync();
                    if (string.IsNullOrWhiteSpace(campaignMessageResponse))
                    {
                        Logger.Error($"{nameof(GetAllMessagesAsync)}: Empty campaign message returns.");
                        // An empty response keeps the old list, skips tag writing and leaves
                        // _messageFetched unchanged, so the next call tries again.
                        return _cachedMessages;
                    }
                    var campaignDigestObject =
                        Serialization<CampaignDigest>.FromJson(campaignMessageResponse);
                    // User data is saved only after a parse that has campaigns, so a failed fetch
                    // keeps the old snapshot and the change is still detected on the next call.
                    if (campaignDigestObject?.Campaigns != null)
                    {
                        //Record userDataInformation
                        _userDataManager.SaveUserData(newUserData);
                        //Enumerate all messages in each campaign
                        _cachedMessages = new List<Message>();
                        foreach (var campaign in campaignDigestObject.Campaigns)
                        {
                            // Messages of all campaigns are concatenated in order; for example,
                            // campaigns holding 3 and 2 messages give a list of 5.
                            _cachedMessages.AddRange(campaign.Messages);
                        }

                        _messageFetched = true;
                        Logger.Info(
                            $"{nameof(CampaignDigestManager)}: {_cachedMessages.Count} messages returned. MsgIds: {string.Join(",", _cachedMessages.Select((message) => { return message.Id; }))}");
                    }
                    else
                    {
                        Logger.Warn($"{nameof(GetAllMessagesAsync)}: No message fetched.");
                    }

                    //Write Tags
                    if (campaignDigestObject != null) WriteUpeTagsToUserTags(campaignDigestObject.Tags);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Exception occurs while {nameof(GetAllMessagesAsync)}. ErrMsg: " + e.Message);
            }
            return _cachedMessages;
        }

        private void WriteUpeTagsToUserTags(IEnumerable<string> tags)
        {
            try
            {
                using (var currentUserKey = Registry.CurrentUser)
                {
                    using (var subKey = OpenSubkey(currentUserKey, Constants.UserTagsRegistryKey))
                    {
                        if (subKey != null) UpdateUserTags(subKey, tags);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"Exception occurs while {nameof(WriteUpeTagsToUserTags)}. ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Opens the key writable; if it is missing, the key created is
        /// Constants.UserTagsRegistryKey rather than path, which agree because the only caller
        /// passes that constant.
        /// </summary>
        private RegistryKey OpenSubkey(RegistryKey parentKey, string path)
        {
            var retKey = parentKey.OpenSubKey(path, true); //set writeable
            if (retKey != null) return retKey;

            return parentKey.CreateSubKey(Constants
                .UserTagsRegistryKey); //If the UserTags or 00000001 in registry editor not exist, create it.
        }

        private void UpdateUserTags(RegistryKey subKey, IEnumerable<string> tags)
        {
            // An empty tag list removes the UpeTags value; passing false to DeleteValue means a
            // missing value raises no error.
            if (tags != null && tags.Count() <= 0) //empty array, don't use this case.
            {
                subKey.DeleteValue("UpeTags", false);
                return;
            }

            var newString = string.Empty;
            foreach (var tag in tags)
            {
                if (!string.IsNullOrWhiteSpace(tag))
                    newString += "\"" + tag + "\",";
            }

            // When every tag was blank, nothing is stored and the old value is removed.
            if (string.IsNullOrWhiteSpace(newString))
            {
                subKey.DeleteValue("UpeTags", false);
                return;
            }

            newString = newString.TrimEnd(',');
            subKey.SetValue("UpeTags", newString, RegistryValueKind.String);
        }

        /// <summary>
        /// This function will get current new-generation user data.
        /// </summary>
        private UserDataInformation GetUserData()
        {
            // Returns null when machine information throws; only MachineInformation is filled in,
            // so it is the sole input to the change check.
            try
            {
                var machineInfo = _machineInfoAgent.GetSystemInformation();

                var newData = new UserDataInformation()
                {
                    MachineInformation = machineInfo,
                };
                return newData;
            }
            catch (Exception e)
            {
                Logger.Info("Exception while GetUserData. ErrMsg: " + e.Message);
            }

            return null;
        }
    }
}
