/*
 * Loads the add-in configuration once and caches it in a static field for the rest of the process.
 * The single lazily built instance guards the load with a one-slot semaphore, so concurrent
 * callers wait and then see the cached result. When the config file is missing on disk, it asks
 * ConfigurationUpdater to fetch one. It then reads the file and requires an Honored signature and
 * well-formed XML before deserializing it. If nothing usable results, callers get a
 * FileNotFoundException.
 */
namespace GenericMessagingAddin.Services.Repositories.Config
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;

    using GenericMessagingAddin.Services.Repositories.Messages;
    using GenericMessagingAddin.Shared;
    using GenericMessagingAddin.Shared.Utilities.Services;

    using Evritra.VantageService.Utilities;

    public class ConfigAgent : IConfigAgent
    {
        private static readonly Lazy<ConfigAgent> Instance = new Lazy<ConfigAgent>(() => new ConfigAgent());

        /// <summary>
        /// Static and assigned only after a file passes every check, so once set it is returned on
        /// each later call without reading the disk again.
        /// </summary>
        private static AddinConfiguration _config;

        private readonly IXmlValidator _xmlValidator;
        private readonly SemaphoreSlim _getConfigSemaphore = new SemaphoreSlim(1);

        private ConfigAgent()
        {
            this._xmlValidator = new XmlValidator();
        }

        public static ConfigAgent GetInstance()
        {
            return Instance.Value;
        }

        public static string GetPathToConfigFile()
        {
            return Path.Combine(LocalMessageRespository.GetPathToDigestFiles(), "config.xml");
        }

        public async Task<AddinConfiguration> GetConfigurationAsync()
        {
            try
            {
                // we want to fetch config files one by one
                await this._getConfigSemaphore.WaitAsync();

                if (_config == null)
                {
                    var configFileLocation = GetPathToConfigFile();
                    LogUtil.Logger.Info("Config File Location " + configFileLocation);
                    if (!File.Exists(configFileLocation))
                    {
                        LogUtil.Logger.Info("To call Update Async method");
                        // The updater's result is ignored. The existence check below decides
                        // whether a file can be read, whether it came from this download or was
                        // already there.
                        await ConfigurationUpdater.GetInstance().UpdateAsync();
                    }

                    if (File.Exists(configFileLocation))
                    {
                        LogUtil.Logger.Info("Config File exists");
                        // Whitespace is kept so the signature is checked against the document
                        // exactly as written on disk.
                        var preserveWhitespaceXml = new XmlDocument { PreserveWhitespace = true };
                        preserveWhitespaceXml.Load(configFileLocation);

                        var securityDisabled = false;
                        LogUtil.Logger.Info($"Value of IS Security Disabled {securityDisabled}");
                        LogUtil.Logger.Info($"Is XML Signed {this._xmlValidator.IsXmlSigned(preserveWhitespaceXml)}");
                        if (this._xmlValidator.IsXmlSigned(preserveWhitespaceXml) && !string.IsNullOrEmpty(preserveWhitespaceXml.OuterXml)
                            && this._xmlValidator.TryParseXml(preserveWhitespaceXml.OuterXml))
                        {
                            _config = Serializer.Deserialize<AddinConfiguration>(preserveWhitespaceXml.OuterXml);
                        }
                    }
                }

                // Reached both when the file is still missing after the update attempt and when it
                // failed the signature or parse checks.
                if (_config == null)
                {
                    LogUtil.Logger.Fatal("Unable to locate valid config file on disk");
                    throw new FileNotFoundException("Unable to get config file");
                }

                return _config;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on success and on the rethrown exception, so a failed load never leaves
                // later callers blocked on the semaphore.
                this._getConfigSemaphore.Release();
            }
        }
    }
}
