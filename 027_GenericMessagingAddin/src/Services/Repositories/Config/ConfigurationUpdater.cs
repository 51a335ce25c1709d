/*
 * Keeps the local config.xml in step with the copy on the download server. UpdateAsync is
 * serialized by a one-slot semaphore on the single instance. It checks connectivity, compares the
 * server's etag with the one stored in a settings container, and downloads to a temporary folder.
 * It then checks that the XML parses and carries an Honored signature, and hands the file to the
 * message repository for the digest folder. The etag is stored only after that hand-off succeeds,
 * so a failed step keeps the old etag and the next call tries again.
 */
namespace GenericMessagingAddin.Services.Repositories.Config
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using GenericMessagingAddin.Services.Network;
    using GenericMessagingAddin.Services.Repositories.Messages;
    using GenericMessagingAddin.Shared;
    using GenericMessagingAddin.Shared.Settings;

    using Evritra.CertificateValidation;
    using Evritra.VantageService.Utilities;
    using Evritra.VantageService.Utilities.Addin;

    public class ConfigurationUpdater
    {
        /// <summary>
        /// Value name under which the last applied etag is kept in the messaging container.
        /// </summary>
        private const string ETAG = "ConfigEtag";

        private static readonly Lazy<ConfigurationUpdater> Instance = new Lazy<ConfigurationUpdater>(() => new ConfigurationUpdater());

        private readonly IMessageRespository _localMessageRepository;
        private readonly INetworkAgent _networkAgent;
        private readonly ITextFileReader _fileReader;
        private readonly IContainerSystem _regSystem;
        private readonly IXmlValidator _xmlValidator;
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Null when loading or creating the container failed; etag reads then return null and
        /// writes are skipped.
        /// </summary>
        private IContainer _genericMessagingContainer;

        private ConfigurationUpdater()
        {
            TempDirectory = LocalMessageRespository.GetPathToTempConfigFile();
            this._localMessageRepository = LocalMessageRespository.GetInstance();
            this._regSystem = new RegistrySystem();
            this._networkAgent = new NetworkAgent();
            this._fileReader = new TextFileReader();
            this._xmlValidator = new XmlValidator();
            // Runs once for the process, because the lazy instance is built only once.
            LoadContainer();
        }

        private string TempDirectory { get; set; }

        /// <summary>
        /// Recomputed from TempDirectory on each access; the download writes to this path and both
        /// validation steps read the same path.
        /// </summary>
        private string TempConfigFileLocation { get => Path.Combine(TempDirectory, "config.xml"); }

        public static ConfigurationUpdater GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Returns true only when a new file reached the digest folder. Returns false when the
        /// update was skipped or any step refused the file, and null when an exception escaped the
        /// steps.
        /// </summary>
        public async Task<bool?> UpdateAsync()
        {
            try
            {
                await this._updateSemaphore.WaitAsync();

                if (!this._networkAgent.IsInternetConnected())
                {
                    LogUtil.Logger.Info("Skip updating config.xml since network not connected");
                    return false;
                }

                var result = await this.UpdateIfNecessaryAsync();
                bool isUpdateNecessary = result.Item1;
                if (!isUpdateNecessary)
                {
                    return false;
                }

                if (!this.DownloadFileToTempFolderAsync(this.GetConfigDownloadUrl()))
                {
                    LogUtil.Logger.Info("ConfigurationUpdater : File downloading to temp folder is unsuccessful.");
                    return false;
                }

                LogUtil.Logger.Info("ConfigurationUpdater : File Successfully downloaded to temp folder");

                // Well-formedness is checked first, then the signature of the same temporary file;
                // either failure leaves the current config in place.
                if (!this.IsValidFileXml(TempConfigFileLocation))
                {
                    LogUtil.Logger.Info("ConfigurationUpdater : Invalid xml in config file.");
                    return false;
                }

                if (!_xmlValidator.IsXmlSigned(TempConfigFileLocation))
                {
                    LogUtil.Logger.Info("ConfigurationUpdater : Unauthorize xml as not find signature.");
                    return false;
                }

                var fileInfo = new FileInfo(TempConfigFileLocation);
                if (!_localMessageRepository.AddDigestFileAsync(fileInfo))
                {
                    LogUtil.Logger.Info("ConfigurationUpdater : Config not moved to digest folder.");
                    return false;
                }

                LogUtil.Logger.Info("ConfigurationUpdater : Successfully moved config to digest folder.");

                // An empty second item means no new etag was seen, because the update was forced
                // by the missing local file, so the stored etag is left as it was.
                if (!string.IsNullOrEmpty(result.Item2))
                {
                    this.SetLastEtag(result.Item2);
                }

                return true;
            }
            catch (Exception e)
            {
                // Exceptions are logged, not rethrown, so a caller such as ConfigAgent carries on
                // and learns the outcome only from what is on disk.
                LogUtil.Logger.Error("ConfigurationUpdater : Error while updating config files. . ErrMsg:" + e.Message);
                return null;
            }
            finally
            {
                this._updateSemaphore.Release();
            }
        }

        /// <summary>
        /// Reads the GMASlaveConfigControl hypothesis group. A missing value counts as "false", and
        /// text that bool.TryParse rejects also yields false, while "True" or "true" yields true.
        /// </summary>
        private bool NeedUseSlaveConfig()
        {
            var needUseSlaveConfig = false;
            string result = GenericMessagingAddin.Shared.DeviceFilterHelper.GetHypothesisGroup("GMASlaveConfigControl") ?? "false";

            if (bool.TryParse(result, out var flag))
            {
                needUseSlaveConfig = flag;
            }

            LogUtil.Logger.Info($"GMASlaveConfigControl is {needUseSlaveConfig}");

            return needUseSlaveConfig;
        }

        /// <summary>
        /// Chooses between the two config file names on the selected server according to
        /// NeedUseSlaveConfig.
        /// </summary>
        private string GetConfigDownloadUrl()
        {
            // The addin setting ConfigDownloadServer points the download at another server (e.g. one on this machine).
            var server = AddinSetting.LocalMachine.Read("ConfigDownloadServer") ?? "https://filedownload.vendor.example";
            if (NeedUseSlaveConfig())
            {
                return server + "/enm/sift/msgs/config-3.4-slave.xml";
            }
            else
            {
                return server + "/enm/sift/msgs/config-3.4.xml";
            }
        }

        /// <summary>
        /// Opens the messaging container, and when it is missing builds its path one level at a
        /// time. For a key split into A, B and C, it loads A, creates B under A if A\B is missing,
        /// and reloads A\B as the new parent, then does the same for C. Any exception, such as one
        /// from a missing first level, is only logged as a warning and leaves the field null.
        /// </summary>
        private void LoadContainer()
        {
            try
            {
                this._genericMessagingContainer = _regSystem.LoadContainer(Constants.MessagingRegistryKey);

                if (this._genericMessagingContainer == null)
                {
                    var subKeys = Constants.MessagingRegistryKey.Split('\\');
                    if (!subKeys.Any())
                    {
                        LogUtil.Logger.Warn("Wrong MessagingRegistryKey");
                        return;
                    }

                    IContainer parentContainer = _regSystem.LoadContainer(subKeys[0]);
                    string tempContainer = subKeys[0];
                    for (int i = 1; i < subKeys.Count(); i++)
                    {
                        tempContainer = tempContainer + '\\' + subKeys[i];
                        if (_regSystem.LoadContainer(tempContainer) == null)
                        {
                            parentContainer.CreateSubContainer(subKeys[i]);
                        }

                        parentContainer = _regSystem.LoadContainer(tempContainer);
                    }

                    this._genericMessagingContainer = _regSystem.LoadContainer(Constants.MessagingRegistryKey);

                    if (this._genericMessagingContainer == null)
                    {
                        LogUtil.Logger.Info("ConfigurationUpdater : _genericMessagingContainer is null ");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("Exception while LoadContainer. ErrMsg: " + ex.Message);
            }
        }

        /// <summary>
        /// When the container is unavailable or the write throws, only a log line results, so the
        /// next check still sees the old etag and downloads again.
        /// </summary>
        private void SetLastEtag(string eTagValue)
        {
            try
            {
                if (this._genericMessagingContainer != null)
                {
                    this._genericMessagingContainer.SetValue(ETAG, eTagValue);
                    LogUtil.Logger.Info("ConfigurationUpdater : Successfully set eTag value.");
                }
                else
                {
                    LogUtil.Logger.Info("ConfigurationUpdater : genericMessagingContainer is null so can't set eTag value for ConfigEtag.");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while SetLastEtag(" + eTagValue + "). ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Returns the stored etag, an empty string when none was stored yet, or null when the
        /// container is unavailable or the read throws. Empty and null both compare unequal to a
        /// real etag, so they lead to a download.
        /// </summary>
        private string GetLastEtag()
        {
            try
            {
                if (this._genericMessagingContainer != null)
                {
                    var lastEtag = this._genericMessagingContainer.GetValue(ETAG);
                    return lastEtag?.GetValueAsString() ?? string.Empty;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("Exception while GetLastEtag. ErrMsg: " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns whether to download and the new etag to store afterwards. A non-blank etag that
        /// differs from the stored one, ignoring case, requires an update. A missing local
        /// config.xml requires one whatever the etag says. Unlike the message updater, an exception
        /// here means no update.
        /// </summary>
        private async Task<Tuple<bool, string>> UpdateIfNecessaryAsync()
        {
            bool isUpdateNecessary = false;
            string newEtagValue = string.Empty;
            try
            {
                var previousTag = GetLastEtag();
                var configDownloadUrl = this.GetConfigDownloadUrl();
                var headers = await this._networkAgent.GetHttpResponseHeadersAsync(new Uri(configDownloadUrl));
                var etagValue = headers.FirstOrDefault(h => h.Key.Equals("etag", StringComparison.OrdinalIgnoreCase)).Value.FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(etagValue))
                {
                    if (etagValue.Equals(previousTag, StringComparison.OrdinalIgnoreCase))
                    {
                        LogUtil.Logger.Info("ConfigurationUpdater : Online Subscription will not download because file not changed " + configDownloadUrl);
                    }
                    else
                    {
                        LogUtil.Logger.Info("ConfigurationUpdater Etag changed.");
                        isUpdateNecessary = true;
                        newEtagValue = etagValue;
                    }
                }

                if (!this._fileReader.Exists(Path.Combine(LocalMessageRespository.GetPathToDigestFiles(), "config.xml")))
                {
                    isUpdateNecessary = true;
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("ConfigurationUpdater : Error while checking if config update necessary!. ErrMsg:" + e.Message);
                isUpdateNecessary = false;
            }

            return new Tuple<bool, string>(isUpdateNecessary, newEtagValue);
        }
        
        /// <summary>
        /// Blocks until the network agent returns. False comes either from the agent or from an
        /// exception while creating the folder or downloading.
        /// </summary>
        private bool DownloadFileToTempFolderAsync(string downloadUrl)
        {
            bool success = false;
            var downloadUri = new Uri(downloadUrl);
            try
            {
                if (!Directory.Exists(TempDirectory))
                {
                    Directory.CreateDirectory(TempDirectory);
                }

                // The token source only supplies a token and is disposed once the download call
                // returns.
                using (CancellationTokenSource tokenSource = new CancellationTokenSource())
                {
                    success = _networkAgent.DownloadToFileAsync(downloadUri, TempConfigFileLocation, tokenSource.Token);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("ConfigurationUpdater : Download file failed!. ErrMsg:" + e.Message);
            }

            return success;
        }
        
        /// <summary>
        /// Checks only that the text parses as XML, not what it contains.
        /// </summary>
        private bool IsValidFileXml(string path)
        {
            string content = this._fileReader.ReadAllText(path);
            return this._xmlValidator.TryParseXml(content);
        }
    }
}
