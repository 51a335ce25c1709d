/*
 * Refreshes the cached message digest files named in the add-in configuration for this machine's
 * language and country. UpdateAsync loads the configuration into a shared field. It stops when the
 * combination is unsupported, deleting matching cache files, or when the network is down, and
 * otherwise runs UpdateDigestAsync for each digest. A digest's file name is the SHA-256 hash of
 * its lang and geo URL, and its etag is stored under that name; a changed etag or missing file
 * triggers a download. The JWT token is verified before the file goes to the message repository,
 * and the temporary folder is deleted at the end.
 */
namespace GenericMessagingAddin.Services.Repositories.Messages
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using GenericMessagingAddin.Model;
    using GenericMessagingAddin.Services.Network;
    using GenericMessagingAddin.Services.Repositories.Config;
    using GenericMessagingAddin.Shared;
    using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
    using GenericMessagingAddin.Shared.Settings;
    using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
    using GenericMessagingAddin.Utilities;

    using Evritra.VantageService.Utilities;

    using RenlaVan.Utilities;

    public class OnlineMessageUpdater
    {
        /// <summary>
        /// Suffix joined to each digest file name to form its etag value name, so every digest
        /// keeps its own etag.
        /// </summary>
        private const string ETAG = "Etag";

        private static readonly Lazy<OnlineMessageUpdater> Instance = new Lazy<OnlineMessageUpdater>(() => new OnlineMessageUpdater());

        private readonly INetworkAgent _networkAgent;

        private readonly IMessageRespository _localMessageRepository;

        private readonly IConfigAgent _configAgent;

        private readonly IMachineInformationAgent _machineInformationAgent;

        /// <summary>
        /// Set at the start of each UpdateAsync and read by the digest and cache-clearing helpers,
        /// which therefore rely on it being loaded first.
        /// </summary>
        private AddinConfiguration _config;

        private RegistrySystem _regSystem;

        private IContainer _addinContainer;

        private IContainer _genericMessagingContainer;

        /// <summary>
        /// Dependencies come from the shared instance container, except the network agent, which is
        /// built directly; the settings container is looked up once for the process.
        /// </summary>
        private OnlineMessageUpdater()
        {
            var instanceContainer = InstanceContainer.GetInstance();

            _configAgent = instanceContainer.Resolve<IConfigAgent>();
            _machineInformationAgent = instanceContainer.Resolve<IMachineInformationAgent>();
            _localMessageRepository = instanceContainer.Resolve<IMessageRespository>();

            _networkAgent = new NetworkAgent();

            LoadContainer();
        }

        public static OnlineMessageUpdater GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Update the content from CMS online source
        /// </summary>
        public async Task<bool?> UpdateAsync()
        {
            // When the resolved agent is the ConfigAgent shown, a missing config arrives as an
            // exception that leaves this method rather than as null.
            _config = await _configAgent.GetConfigurationAsync();

            if (_config == null)
            {
                LogUtil.Logger.Error("OnlineMessageUpdater: No config file found!.");
                return null;
            }

            if (_config.CloudConfiguration?.CmsDigests == null)
            {
                LogUtil.Logger.Error("OnlineMessageUpdater: Invalid config file.");
                return false;
            }

            // The combination is checked before connectivity, so stale cache files for an
            // unsupported combination are removed even when offline.
            if (!IsValidCombination())
            {
                LogUtil.Logger.Info("OnlineMessageUpdater : Invalid combination of lang and geo. Skipping update.");

                ClearInvalidCombinationCacheFiles();

                return false;
            }

            if (!_networkAgent.IsInternetConnected())
            {
                LogUtil.Logger.Info("Skip updating online message since network not connected");
                return false;
            }

            var tempDigestFolderPath = LocalMessageRespository.GetPathToTempDigestFiles();
            if (!Directory.Exists(tempDigestFolderPath))
            {
                Directory.CreateDirectory(tempDigestFolderPath);
            }

            if (!Directory.Exists(tempDigestFolderPath))
            {
                LogUtil.Logger.Error("OnlineMessageUpdater : Temp folder : " + tempDigestFolderPath + " not exist.");
                return false;
            }

            // Each digest has its own try block, so a failing digest is logged and the rest still
            // run; the method returns true even if every digest failed.
            foreach (var digest in _config.CloudConfiguration.CmsDigests)
            {
                try
                {
                    await this.UpdateDigestAsync(digest, tempDigestFolderPath);
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error(
                        "OnlineMessageUpdater: Exception thrown trying to download config file " + digest?.Name + ". ErrMsg: " + ex.Message);
                }
            }

            // Deletes the temporary folder and anything left in it once every digest has been
            // tried.
            this.ClearTempFolder();

            return true;
        }

        /// <summary>
        /// Determine if this combination of geo and language is supported
        /// </summary>
        private bool IsValidCombination()
        {
            var machineInfo = this._machineInformationAgent.GetSystemInformation();

            var isValid = CmsValidCombinationHepler.GetInstance().IsValidCombination(
                machineInfo.Locale?.ToLower(),
                machineInfo.CountryCode?.ToLower());

            LogUtil.Logger.Info($"Current lang: {machineInfo.Locale?.ToLower()}, geo: {machineInfo.CountryCode?.ToLower()}, is valid combination: {isValid}");

            return isValid;
        }

        /// <summary>
        /// Clears any cache files for digests that relate to invalid combinations of languages and geos
        /// </summary>
        private void ClearInvalidCombinationCacheFiles()
        {
            var machineInfo = this._machineInformationAgent.GetSystemInformation();

            foreach (var digest in _config.CloudConfiguration.CmsDigests)
            {
                try
                {
                    string url = digest.Name + "?lang=" + machineInfo.Locale + "&geo=" + machineInfo.CountryCode + "&getall=true";
                    var fileName = SHA256Wrapper.GetSha256Hash(url) + ".json";
                    var filePath = Path.Combine(LocalMessageRespository.GetPathToDigestFiles(), fileName);

                    LogUtil.Logger.Info("OnlineMessageUpdater : Invalid combination of lang " + machineInfo.Locale + " and geo " + machineInfo.CountryCode + " . Skipping update and delete cache file: " + filePath);

                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error(
                        "OnlineMessageUpdater: Exception thrown trying to Clear UnAvaild Combination Cache File. digest: " +
                        digest?.Name +
                        "，lang: " +
                        machineInfo?.Locale +
                        " and geo: " +
                        machineInfo?.CountryCode +
                        ". ErrMsg: " +
                        ex.Message);
                }
            }
        }

        /// <summary>
        /// clear temp folder after update finished or failed
        /// </summary>
        private void ClearTempFolder()
        {
            try
            {
                var tempFolder = LocalMessageRespository.GetPathToTempDigestFiles();
                if (Directory.Exists(tempFolder))
                {
                    Directory.Delete(tempFolder, true);
                    LogUtil.Logger.Info("OnlineMessageUpdater : Successfully clear " + tempFolder + " folder!");
                }
                else
                {
                    LogUtil.Logger.Info("OnlineMessageUpdater : Folder " + tempFolder + " not exists to be clear!");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("OnlineMessageUpdater : Error while clearing temp folder!" + e?.ToString());
            }
        }

        private string GetLastEtag(string filename)
        {
            try
            {
                if (this._genericMessagingContainer != null)
                {
                    var etagKey = filename + "-" + ETAG;
                    var lastEtag = this._genericMessagingContainer.GetValue(etagKey);
                    return lastEtag?.GetValueAsString() ?? string.Empty;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while OnlineMessageUpdater:GetLastEtag(" + filename + "). ErrMsg: " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Writes only when the container is available. Otherwise, or on an exception, nothing is
        /// stored and the next run treats the digest as changed.
        /// </summary>
        private void SetLastEtag(string filename, string eTagValue)
        {
            try
            {
                var etagKey = filename + "-" + ETAG;
                if (this._genericMessagingContainer != null)
                {
                    this._genericMessagingContainer.SetValue(etagKey, eTagValue);
                    LogUtil.Logger.Info("OnlineMessageUpdater : Successfully set eTag value for " + etagKey + ".");
                }
                else
                {
                    LogUtil.Logger.Info("OnlineMessageUpdater : genericMessagingContainer is null so can't set eTag value for " + etagKey + ".");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while SetLastEtag(" + filename + ", " + eTagValue + "). ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Creates only the single GenericMessagingAddin level under the add-in container, with no
        /// initial values, and creates nothing when the add-in container itself is missing.
        /// Exceptions are logged as warnings and leave the field null.
        /// </summary>
        private void LoadContainer()
        {
            try
            {
                _regSystem = new RegistrySystem();

                this._genericMessagingContainer = _regSystem.LoadContainer(Constants.MessagingRegistryKey);

                if (this._genericMessagingContainer == null)
                {
                    IDictionary<string, string> initialValues = new Dictionary<string, string>();
                    _addinContainer = _regSystem.LoadContainer(Constants.AddinRegistryKey);
                    _addinContainer?.CreateSubContainer("GenericMessagingAddin", initialValues);
                    this._genericMessagingContainer = _regSystem.LoadContainer(Constants.MessagingRegistryKey);

                    if (this._genericMessagingContainer == null)
                    {
                        LogUtil.Logger.Info("OnlineMessageUpdater : _genericMessagingContainer is null ");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("Exception while OnlineMessageUpdater:LoadContainer. ErrMsg: " + ex.Message);
            }
        }

        /// <summary>
        /// Skips a download only when the server returns a non-blank etag equal to the stored one,
        /// ignoring case, and the file already sits in the digest folder. No headers, a changed
        /// etag, a missing file or any exception all force a download. Only a changed etag is
        /// returned for storing.
        /// </summary>
        private async Task<Tuple<bool, string>> UpdateIfNecessaryAsync(string url, string fileName)
        {
            bool isUpdateNecessary = false;
            string newEtagValue = string.Empty;
            try
            {
                var previousTag = GetLastEtag(fileName);
                Dictionary<string, IEnumerable<string>> headers = await this._networkAgent.GetHttpResponseHeadersAsync(new Uri(url));
                if (headers.Any())
                {
                    var etagValue = headers.FirstOrDefault(h => h.Key.Equals("etag", StringComparison.OrdinalIgnoreCase)).Value.FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(etagValue))
                    {
                        if (etagValue.Equals(previousTag, StringComparison.OrdinalIgnoreCase))
                        {
                            // This address is used only in the log line; the header request itself
                            // went to url.
                            string messageBaseUrl = "https://filedownload.vendor.example/enm/sift/msgs/";
                            LogUtil.Logger.Info("OnlineMessageUpdater : Online Subscription will not download because file not changed " + Path.Combine(messageBaseUrl, fileName));
                        }
                        else
                        {
                            LogUtil.Logger.Info("OnlineMessageUpdater Etag changed.");
                            isUpdateNecessary = true;
                            newEtagValue = etagValue;
                        }
                    }

                    if (!File.Exists(Path.Combine(LocalMessageRespository.GetPathToDigestFiles(), fileName)))
                    {
                        isUpdateNecessary = true;
                    }
                }
                else
                {
                    isUpdateNecessary = true;
                }
            }
            catch (Exception e)
            {
                isUpdateNecessary = true;
                LogUtil.Logger.Error("OnlineMessageUpdater : Exception while checking if config update necessary for " + fileName + ". ErrMsg:" + e.Message);
            }

            return new Tuple<bool, string>(isUpdateNecessary, newEtagValue);
        }

        /// <summary>
        /// Downloads, verifies and stores one digest. The file name is the SHA-256 hash of the full
        /// URL plus .json, so each language and country pair gets its own cache file.
        /// </summary>
        private async Task UpdateDigestAsync(Digest digest, string tempDigestFolderPath)
        {
            bool isDownloaded = false;
            var machineInfo = this._machineInformationAgent.GetSystemInformation();

            string url = digest.Name + "?lang=" + machineInfo.Locale + "&geo=" + machineInfo.CountryCode + "&getall=true";
            var fileName = SHA256Wrapper.GetSha256Hash(url) + ".json";

            LogUtil.Logger.Info("current lang: " + machineInfo.Locale + ", geo: " + machineInfo.CountryCode);
            Tuple<bool, string> result = await this.UpdateIfNecessaryAsync(url, fileName);
            bool isUpdateNecessary = result.Item1;
            if (!isUpdateNecessary)
            {
                return;
            }

            var tempDigestFilePath = Path.Combine(tempDigestFolderPath, fileName);

            // The body is fetched as a string; a null or empty body means nothing is written.
            var strContent = await _networkAgent.GetHttpResponseAsStringAsync(new Uri(url));
            if (!string.IsNullOrEmpty(strContent))
            {
                try
                {
                    var digestContent = SerializeUtil.Serialization<CmsMessageDigest>.FromJson(strContent);
                    // The payload's token is checked against the payload's issuer and audience and
                    // the public key from the configuration, and only content that passes is
                    // written to the temp folder. A missing payload or metadata throws inside the
                    // try and is handled like a failed check.
                    if (JwtHelper.IsJsonSigned(
                            digestContent.Payload.Metadata.Token,
                            digestContent.Payload.Issuer,
                            digestContent.Payload.Audience,
                            this._config.CloudConfiguration.MessagePublicKey))
                    {
                        isDownloaded = true;
                        File.WriteAllText(tempDigestFilePath, strContent);
                    }
                    else
                    {
                        LogUtil.Logger.Info("OnlineMessageUpdater : varify Sign failed of the content from url : " + url);
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error("OnlineMessageUpdater : Exception while parsing CmsMessageDigest JSON. ErrMsg: " + e.Message);
                }
            }
            else
            {
                LogUtil.Logger.Info("OnlineMessageUpdater : Not able to download any content from url : " + url);
            }

            if (!isDownloaded)
            {
                LogUtil.Logger.Info("OnlineMessageUpdater : Not able to download file: " + fileName);
                return;
            }

            var fileInfo = new FileInfo(tempDigestFilePath);
            if (!_localMessageRepository.AddDigestFileAsync(fileInfo))
            {
                LogUtil.Logger.Info("OnlineMessageUpdater : File: " + fileName + " not moved to digest folder.");
                return;
            }
            else
            {
                LogUtil.Logger.Info("OnlineMessageUpdater : File: " + fileName + " successfully moved to digest folder.");
            }

            // The etag is saved only after the repository accepted the file. When a missing file
            // forced the download while the etag was unchanged, the item is empty and the stored
            // value stays.
            if (!string.IsNullOrEmpty(result.Item2))
            {
                this.SetLastEtag(fileName, result.Item2);
            }
        }
    }
}
