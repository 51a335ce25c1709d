/*
 * Reads and stores messaging data on the local disk. GetAllMessagesAsync builds the expected
 * digest file names from the configured digest names plus the machine's locale and country.
 * GetMessageCollection and GetMessagesCollection then read each of those files from the Digest
 * subfolder, keep only digests whose token passes the signature check against the configured
 * public key, and flatten their messages into one list. The add and remove methods copy files
 * into, or delete them from, the folder chain built by GetPathToMessageFiles. Failures are caught
 * and logged, and the caller gets an empty list, false or null instead of an exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Evritra.VantageService.Utilities;
using RenlaVan.Utilities;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Shared.CoreTypes.Contracts.SystemInformation.MachineInformation;
using GenericMessagingAddin.Utilities;

namespace GenericMessagingAddin.Services.Repositories.Messages
{
    public class LocalMessageRespository : IMessageRespository
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance once, even when several
        /// threads ask at the same time. The constructor runs on the first GetInstance call, so
        /// both agents must already be registered in the container by then.
        /// </summary>
        private static readonly Lazy<LocalMessageRespository> Instance = new Lazy<LocalMessageRespository>(() => new LocalMessageRespository());
        private readonly IConfigAgent _configAgent;
        private readonly IMachineInformationAgent _machineInformationAgent;

        private LocalMessageRespository()
        {
            var container = InstanceContainer.GetInstance();
            _configAgent = container.Resolve<IConfigAgent>();
            _machineInformationAgent = container.Resolve<IMachineInformationAgent>();
        }

        public static LocalMessageRespository GetInstance()
        {
            return Instance.Value;
        }

        public async Task<IEnumerable<Message>> GetAllMessagesAsync()
        {
            try
            {
                var digestNameList = new List<string>();
                var configuration = await _configAgent.GetConfigurationAsync();
                MachineInformation machineInformation = _machineInformationAgent.GetSystemInformation();
                // If the configuration, its cloud section or the digest list is null, this foreach
                // throws, and the catch below turns that into an empty result.
                foreach (var digest in configuration?.CloudConfiguration?.CmsDigests)
                {
                    // Null or blank digest names are skipped and produce no file name.
                    if (!string.IsNullOrWhiteSpace(digest?.Name))
                    {
                        LogUtil.Logger.Info("Digest Name added to Digest List" + digest.Name);
                        // The file name is the hash of the digest name with a query string
                        // appended. For a digest named news on a machine with locale en-US and
                        // country code US, the hashed text is news?lang=en-US&geo=US&getall=true.
                        // A change of locale or country therefore points at a different file.
                        var Hash = SHA256Wrapper.GetSha256Hash(digest.Name + "?lang=" + machineInformation.Locale + "&geo=" + machineInformation.CountryCode + "&getall=true");
                        digestNameList.Add(Hash + ".json");
                    }
                }
                // The configuration is passed on so that the public key for the signature check is
                // at hand.
                return GetMessageCollection(digestNameList, configuration);
            }
            catch (Exception e)
            {

                LogUtil.Logger.Error($"LocalMessageRepository: exception trying to get the list of acceptable digest names. ErrMsg:" + e.Message);
            }
            return new List<Message>();
        }

        public async Task<Message> GetMessageAsync(Guid messageId)
        {
            var messages = await GetAllMessagesAsync();
            // Messages with an empty id are skipped, so Guid.Empty never matches. Null comes back
            // when no message has the requested id.
            return messages?.FirstOrDefault(msg => msg.Id != Guid.Empty && msg.Id == messageId);
        }

        public bool AddMessageFileAsync(FileInfo file, string newFileName = "")
        {
            try
            {
                if (file == null || !file.Exists)
                {
                    // Throwing here only routes a missing file into the catch below, which logs it
                    // and returns false.
                    throw new ArgumentNullException("file is null or invalid");
                }

                var userStoreFolder = new DirectoryInfo(GetPathToMessageFiles());

                if (!userStoreFolder.Exists)
                    userStoreFolder.Create();

                string fileName = string.Empty;

                // A caller-supplied name always gets .xml appended, whatever the source file's
                // extension; with no name given, the source file name is kept as is.
                if (!string.IsNullOrEmpty(newFileName))
                    fileName = newFileName + ".xml";
                else
                    fileName = file.Name;

                // Overwrite is true, so a file of the same name already in the folder is replaced.
                file.CopyTo(Path.Combine(userStoreFolder.FullName, fileName), true);

                return true;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"LocalMessageRepository: AddMessageFileAsync exception thrown trying to add {file?.Name} to the local repository. ErrMsg:" + e.Message);
            }

            return false;
        }

        public bool RemoveMessageAsync(Guid messageId)
        {
            return false;
        }

        public bool AddDigestFileAsync(FileInfo file)
        {
            try
            {
                if (file == null || !file.Exists)
                {
                    throw new ArgumentNullException("file is null or invalid");
                }

                var userStoreFolder = new DirectoryInfo(GetPathToDigestFiles());

                if (!userStoreFolder.Exists)
                    userStoreFolder.Create();

                // Digests keep their own file name, and GetAllMessagesAsync only finds them when
                // that name equals the hashed name plus .json.
                file.CopyTo(Path.Combine(userStoreFolder.FullName, file.Name), true);

                return true;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"LocalMessageRepository: AddDigestFileAsync exception thrown trying to add {file?.Name} to the local repository. ErrMsg:" + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Deletes from the Digest subfolder, using the id plus .json as the
        /// file name.
        /// </summary>
        public bool RemoveDigestAsync(Guid digestId)
        {
            // The path is built before the try so the catch can still log the file name.
            var file = new FileInfo(Path.Combine(GetPathToDigestFiles(), $"{digestId}.json"));

            try
            {
                if (file == null || !file.Exists)
                {
                    throw new ArgumentNullException("file is null or invalid");
                }

                file.Delete();

                return true;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"LocalMessageRepository: AddDigestFileAsync exception thrown trying to remove {file?.Name} from the local repository. ErrMsg:" + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Reads one message file outside the digest folders. The result holds that message, or is
        /// empty when the file cannot be read or parsed.
        /// </summary>
        public static IEnumerable<Message> GetLooseMessage(FileInfo file)
        {
            return GetMessageListFromFile(file);
        }

        /// <summary>
        /// Returns null instead of throwing when reading or JSON parsing fails.
        /// </summary>
        static Message GetMessage(FileInfo file)
        {
            try
            {
                return SerializeUtil.Serialization<Message>.FromJson(File.ReadAllText(file.FullName));
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("LocalMessageRepo : Exception while retrieving messages from a file. ErrMsg:" + e.Message);
            }
            return null;
        }

        static IEnumerable<Message> GetMessageListFromFile(FileInfo file)
        {
            var messageCollection = new List<Message>();
            Message temp = GetMessage(file);
            if (temp is null)
            {
                LogUtil.Logger.Error("LocalMessageRepo : Unable to get message object from message digest file as well.");
                return messageCollection;
            }

            messageCollection.Add(temp);
            return messageCollection;
        }

        public static string GetPathToDigestFiles()
        {
            return Path.Combine(GetPathToMessageFiles(), $"Digest");
        }

        public static string GetPathToMessageFiles()
        {
            // Fixed folder chain under the current user's local application data folder;
            // GetPathToDigestFiles adds a Digest subfolder beneath it.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra", "Vantage", "AddinData", "GenericMessagingAddin", "Msgs");
        }

        /// <summary>
        /// Wraps GetMessagesCollection so that an error there, or an empty result, yields an empty
        /// list and a log entry instead of an exception.
        /// </summary>
        private IEnumerable<Message> GetMessageCollection(List<string> digestNameList, AddinConfiguration config)
        {
            var messageCollection = new List<Message>();
            try
            {
                var filesInDirectory = GetMessagesCollection(digestNameList, config);
                LogUtil.Logger.Info($"DigestList count: {filesInDirectory?.Count()}");
                if ((filesInDirectory == null) || filesInDirectory.Any() == false)
                {
                    LogUtil.Logger.Info($"LocalMessageRepo: Unable to locate any digest files");
                    return messageCollection;
                }

                messageCollection.AddRange(filesInDirectory);

            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("LocalMessageRepo: error while processing local message files. ErrMsg:" + e.Message);
            }

            return messageCollection;
        }

        private IEnumerable<Message> GetMessagesCollection(List<string> digestNameList, AddinConfiguration config)
        {
            var messageCollection = new List<Message>();

            // Each digest has its own try, so a missing, unreadable or malformed file skips only
            // that digest and the others are still read.
            foreach (var digestName in digestNameList)
            {
                try
                {
                    var envelopedDigest = SerializeUtil.Serialization<CmsMessageDigest>.FromJson(File.ReadAllText(Path.Combine(GetPathToDigestFiles(), digestName)));
                    // The token is checked against the payload's issuer and audience and the
                    // configured public key. Digests that fail the check are dropped without a log
                    // entry.
                    if (JwtHelper.IsJsonSigned(envelopedDigest.Payload.Metadata.Token, envelopedDigest.Payload.Issuer, envelopedDigest.Payload.Audience, config.CloudConfiguration.MessagePublicKey))
                    {
                        // Only after the check passes is the token decoded and its JSON read as
                        // the payload that holds the messages.
                        var digest = SerializeUtil.Serialization<CmsDigestPayload>.FromJson(JwtHelper.Decode(envelopedDigest.Payload.Metadata.Token));
                        // A null Messages array throws here and is logged by the catch as a failed
                        // digest.
                        if (digest.Messages.Length != 0)
                        {
                            messageCollection.AddRange(digest.Messages);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Logger.Error("LocalMessageRepo: Unable to get digest object from " + digestName + ". ErrMsg: " + e.Message);
                }
            }
            LogUtil.Logger.Info($"message count: {messageCollection.Count}");
            return messageCollection;
        }
        static string GetPathToTemp()
        {
            // The user's temp folder, giving a temp subfolder under MessagingAddin there.
            return Path.Combine(Path.GetTempPath(), "MessagingAddin", "temp");
        }

        public static string GetPathToTempDigestFiles()
        {
            return GetPathToTemp();
        }

        /// <summary>
        /// Yields the digest subfolder of the temp folder from GetPathToTemp.
        /// </summary>
        public static string GetPathToTempConfigFile()
        {
            return Path.Combine(GetPathToTemp(), $@"digest");
        }
    }
}
