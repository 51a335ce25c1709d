/*
 * Groups the identifiers, language and machine information needed to call the Compendium API into
 * one settable object; it only holds values and checks none of them.
 */
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;

namespace Evritra.PublishedContent.Services
{
    /// <summary>
    /// This class holds the various values required to call into the Compendium API
    /// </summary>
    public class CompendiumRequiredValues
    {
        public string PublisherId { get; set; }

        public string EvritraExclusiveCategoryId { get; set; }

        public string LegacyArticleContentTypeId { get; set; }

        public string LocalizedArticleContentTypeId { get; set; }

        public string CategoryMetadataContentTypeId { get; set; }

        public string CouponMetadataContentTypeId { get; set; }

        /// <summary>
        /// The single non-string value, of the same MachineInformation type that article filtering
        /// checks against.
        /// </summary>
        public MachineInformation MachineInfo { get; set; }

        public string LanguageId { get; set; }

        public string DeviceSpecificContentCategoryId { get; set; }
    }
}
