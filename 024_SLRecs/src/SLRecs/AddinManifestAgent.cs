/*
 * Loads the addin's settings from AddinManifest.xml in the GenericMessagingAddin folder under the
 * addin root folder, and flattens nested promotion settings into one list. GetAddinSettings
 * deserializes the file through the nested AddinManifest type. AnlysisSLRecsSettings then replaces
 * each entry keyed by the SLRecs promotions key with the settings parsed from that entry's own XML
 * value.
 */
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.CoreTypes.Models.Subscription;
using Evritra.VantageService.Utilities.SerializeUtil;
using VantageConfigUtil = Evritra.VantageService.Utilities.VantageConfigUtil;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SLRecs
{
    public class AddinManifestAgent : IAddinManifestAgent
    {
        private readonly ITextFileReader _fileReader = new TextFileReader();

        public IEnumerable<AppSetting> GetAddinSettings()
        {
            var list = Serialization<AddinManifest>.FromXml(
                _fileReader.ReadAllText(System.IO.Path.Combine(VantageConfigUtil.AddinRootFolder, "GenericMessagingAddin", "AddinManifest.xml"))).SettingList.ToList();

            AnlysisSLRecsSettings(list);

            return list;
        }

        #region Private methods
        private void AnlysisSLRecsSettings(List<AppSetting> list)
        {
            // The matches are copied into a separate list first, so removing from and appending to
            // list inside the loop does not disturb the enumeration.
            var slRecsSettings = list.Where(x => x.Key.Equals(SLRecsConstants.PromotionsSettingsKey, StringComparison.OrdinalIgnoreCase)).ToList();
            slRecsSettings.ForEach(x =>
            {
                var insideSettings = Serialization<AddinManifest>.FromXml(x.Value).SettingList;
                // A wrapper whose value yields no settings stays in the list unchanged. Otherwise
                // its inner settings replace it, appended at the end.
                if(insideSettings != null && insideSettings.Length > 0)
                {
                    list.Remove(x);
                    list.AddRange(insideSettings);
                }
            });
        }
        #endregion

        /// <summary>
        /// Maps Addin/Settings/Setting, so the same type reads both the file and the XML held in a
        /// promotions setting's value.
        /// </summary>
        [XmlRoot("Addin")]
        public sealed class AddinManifest : Serialization<AddinManifest>
        {
            [XmlArray("Settings"), XmlArrayItem("Setting")]
            public AppSetting[] SettingList { get; set; }
        }
    }
}
