/*
 * Collects the custom field keys as string constants, so code can refer to a field by its key
 * instead of through an EvritraFields property.
 */
namespace Evritra.PublishedContent.Services
{
    /// <summary>
    /// These values equal the DataMember Name strings in EvritraFields. Changing one without the
    /// other makes them point at different fields.
    /// </summary>
    public static class CompendiumCustomFields
    {
        public const string Brand = "Companion-Brand";
        public const string SubBrand = "Companion-SubBrand";
        /// <summary>
        /// The constant is named for showing only on these families, but its key is
        /// Companion-Family, which binds to EvritraFields.Family.
        /// </summary>
        public const string OnlyShowOnTheseFamilies = "Companion-Family";
        public const string DontShowOnTheseFamilies = "Companion-DontShowOnTheseFamilies";
        public const string RestrictToTheseCountries = "Companion-RestrictToTheseCountries";
        public const string ShowEverywhereButTheseCountries = "Companion-ShowEverywhereButTheseCountries";
        public const string ExpirationDate = "Companion-ExpirationDate";
        public const string ShowXDaysAfterFirstBoot = "Companion-ShowXDaysAfterFirstBoot";
        /// <summary>
        /// TranslatedTitle and TranslatedBody are prefixes ending in a hyphen, not full keys.
        /// Appending a language code gives a full key: TranslatedTitle + "de" gives
        /// Companion-TranslatedTitle-de, which binds to EvritraFields.TranslatedTitleDe.
        /// </summary>
        public const string TranslatedTitle = "Companion-TranslatedTitle-";
        public const string TranslatedBody = "Companion-TranslatedBody-";
        public const string AppTags = "Companion-AppTags";
        public const string IsFeatured = "Companion-IsFeatured"; 
        public const string ArticleTemplate = "Companion-ArticleTemplate";
        public const string TargetAppVersion = "Companion-TargetAppVersion";
        public const string RelatedArticleIDs = "Companion-RelatedArticleIDs";
        public const string Toast = "Companion-Toast";
        /// <summary>
        /// A complete key for English only, not a prefix, unlike the translated title and body
        /// constants.
        /// </summary>
        public const string Description = "Companion-TranslatedDescription-en";
        public const string CouponCode = "Companion-CouponCode";
        /// <summary>
        /// ShopUrl maps to Companion-ExternalLink, the key bound to EvritraFields.ShopURL.
        /// </summary>
        public const string ShopUrl = "Companion-ExternalLink"; 
    }
}
