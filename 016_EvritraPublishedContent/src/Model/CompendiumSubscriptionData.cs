/*
 * Holds the settings a subscription is configured with: a publisher id, a blog id, several content
 * type ids, a category id, a native-language flag and a language id, all as plain settable
 * properties.
 */
namespace Evritra.PublishedContent.Model
{
    public sealed class CompendiumSubscriptionData
    {
        public string CompendiumPublisherId { get; set; }
        public string EvritraExclusiveBlogId { get; set; }
        public string ArticleContentTypeId { get; set; }
        public string LocalizedArticleContentTypeId { get; set; }
        public string CategoryMetadataContentTypeId { get; set; }
        public string CouponMetadataContentTypeId { get; set; }
        public string DeviceSpecificContentCategoryId { get; set; }
        public bool UseNativeLanguageSupport { get; set; }
        public string LanguageId { get; set; }
    }
}
