/*
 * Defines the operations for fetching published content. These cover article lists by category,
 * recent articles or search results, single articles, category details and titles, toasted
 * articles, coupons and applicable category IDs. Most calls take MachineInformation and
 * CompendiumSubscriptionData. The list and category calls also take an AppAndTagCollection and the
 * current app Version. GetApplicableCategoryIds is the only synchronous member; every other member
 * returns a Task.
 */
using Evritra.Modern.CoreTypes.Models.AppTagList;
using Evritra.Modern.CoreTypes.Models.Subscription;
using Evritra.PublishedContent.Model;
using System;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritra.PublishedContent.Services
{
    public interface ICompendiumContentProvider
    {

        /// <summary>
        /// The two overloads differ only by numberOfArticles, and this first one leaves the count
        /// to the implementation.
        /// </summary>
        Task<List<EvritraArticle>> GetArticlesInCategoryAsync(string categoryId, MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion, CompendiumSubscriptionData subscriptionData);
        Task<List<EvritraArticle>> GetArticlesInCategoryAsync(string categoryId, int numberOfArticles, MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion, CompendiumSubscriptionData subscriptionData);
        /// <summary>
        /// IDs come back as Guids, while EvritraArticle.Id is a string.
        /// </summary>
        Task<List<Guid>> GetArticleIdsInCategoryAsync(string categoryId, CompendiumSubscriptionData subscriptionData, MachineInformation machineInformation);
        Task<List<EvritraArticle>> GetRecentArticlesAsync(int numberOfArticles, MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion, CompendiumSubscriptionData subscriptionData);
        Task<List<EvritraArticle>> GetArticleSearchResultsAsync(string searchTerm, MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion, CompendiumSubscriptionData subscriptionData);
        /// <summary>
        /// Unlike the list calls, this takes no app tag collection or version, so only machine and
        /// subscription data are passed to it.
        /// </summary>
        Task<EvritraArticle> GetArticleAsync(string postId, MachineInformation machineInformation, CompendiumSubscriptionData subscriptionData);
        /// <summary>
        /// Works from a caller-supplied list of AppSetting values, takes no subscription data and
        /// returns directly instead of through a Task.
        /// </summary>
        List<Guid> GetApplicableCategoryIds(MachineInformation machineInformation, IEnumerable<AppSetting> categoryAppSettingList, Version currentVersion);
        /// <summary>
        /// Category information is returned in the same EvritraArticle shape as an article.
        /// </summary>
        Task<EvritraArticle> GetCategoryInformationAsync(string categoryId, MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion, CompendiumSubscriptionData subscriptionData);
        /// <summary>
        /// Returns only a title string for a category, whereas GetCategoryInformationAsync returns
        /// the full EvritraArticle shape.
        /// </summary>
        Task<string> GetTranslatedCategoryTitleAsync(string categoryId, MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion, CompendiumSubscriptionData subscriptionData);
        /// <summary>
        /// Returns EvritraArticle lists; each article's CustomProperties carries an
        /// IsToastedArticle flag.
        /// </summary>
        Task<List<EvritraArticle>> GetToastedArticlesAsync(string categoryId, MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion, CompendiumSubscriptionData subscriptionData);
        /// <summary>
        /// Returns EvritraCoupon records rather than articles and, like
        /// GetArticleIdsInCategoryAsync, takes no app tags or version. Its parameter order puts
        /// subscription data before machine information.
        /// </summary>
        Task<List<EvritraCoupon>> GetCouponsAsync(string categoryId, CompendiumSubscriptionData subscriptionData, MachineInformation machineInformation);
    }
}
