/*
 * Answers whether a language and geography pair is allowed, using a map of language to geography
 * lists read once from the cloud setting ValidLangGeoCombinationsInCMS. The lazily built singleton
 * loads the map in its constructor, and IsValidCombination reads it afterwards. The check fails
 * open. When the setting is missing or unparsable, or a lookup throws, every pair is reported
 * valid. Only an unknown language, or a known language with an unlisted geography, gives false.
 */
using GenericMessagingAddin.PayloadTypes.Messaging;
using GenericMessagingAddin.Shared;
using System;
using System.Collections.Generic;
using GenericMessagingAddin.Model;
using Newtonsoft.Json;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.CloudSettings;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace GenericMessagingAddin.Utilities
{
    public class CmsValidCombinationHepler
    {
        private static readonly Lazy<CmsValidCombinationHepler> Instance = new Lazy<CmsValidCombinationHepler>(() => new CmsValidCombinationHepler());
        
        private class ValidCombination : Serialization<ValidCombination>
        {
            /// <summary>
            /// Matches JSON shaped as {"ValidCombinations":{"&lt;lang&gt;":["&lt;geo&gt;",...]}}.
            /// </summary>
            [JsonProperty("ValidCombinations")]
            public Dictionary<string, List<string>> ValidCombinations { get; private set; }
        }

        /// <summary>
        /// Stays null when settings or the entry are missing or parsing throws, and
        /// IsValidCombination then answers true.
        /// </summary>
        private ValidCombination _validCombination;

        private CmsValidCombinationHepler()
        {
            try
            {
                if (AddinEnvironment.CloudSettings == null)
                {
                    AddinEnvironment.Setup("GenericMessagingAddin");
                }

                if (AddinEnvironment.CloudSettings != null)
                {
                    var validCombinationJson = AddinEnvironment.CloudSettings["ValidLangGeoCombinationsInCMS"];
                    if (!string.IsNullOrWhiteSpace(validCombinationJson))
                    {
                        _validCombination = ValidCombination.FromJson(validCombinationJson);
                        if (_validCombination != null && _validCombination.ValidCombinations != null)
                        {
                            LogUtil.Logger.Info($"Valid combinations count: {_validCombination.ValidCombinations.Keys.Count}");
                        }
                        else
                        {
                            LogUtil.Logger.Warn($"Valid combinations are null or empty.");
                        }
                    }
                    else 
                    { 
                        LogUtil.Logger.Warn($"No valid combinations found in cloud settings.");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while initializing CmsValidCombinationHepler. ErrMsg: " + ex.Message);
            }
        }

        public static CmsValidCombinationHepler GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Both lookups are exact and case-sensitive. For example, with {"en":["US","GB"]},
        /// ("en","US") gives true, ("en","FR") gives false and ("fr","US") gives false. A null lang
        /// makes ContainsKey throw, and a null geo list makes IndexOf throw. Both land in the catch
        /// and give true.
        /// </summary>
        public bool IsValidCombination(string lang, string geo)
        {
            try
            {
                if (_validCombination == null || _validCombination.ValidCombinations == null)
                {
                    LogUtil.Logger.Warn($"Valid combinations are not initialized or empty.");
                    return true;
                }
                
                if (!_validCombination.ValidCombinations.ContainsKey(lang))
                {
                    LogUtil.Logger.Warn($"Language '{lang}' not found in valid combinations.");
                    return false;
                }
                var geoList = _validCombination.ValidCombinations[lang];
                var isValid = geoList.IndexOf(geo) >= 0;
                if (isValid)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"Exception while IsValidCombination({lang}, {geo}). ErrMsg: " + ex.Message);
            }

            // Reached only after an exception.
            return true;
        }
    }
}
