/*
 * Fetches articles, article IDs, category metadata and coupons from the Compendium post service
 * and turns the returned JSON posts into EvritraArticle and EvritraCoupon objects. Each public
 * method builds SearchParameters plus a CompendiumRequiredValues snapshot taken from the
 * subscription data and machine information. Most of them then funnel into GetArticlesAsync, which
 * queries through CompendiumAgent, deserializes the JSON, converts each post with
 * CompendiumDataParser and keeps only the posts the parser judges applicable to the machine. When
 * no post type is given, a localized query runs first and a legacy query tops up the result. The
 * requested custom field lists are built on first use and cached per instance, and most retrieval
 * paths log exceptions and return whatever they gathered instead of throwing.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.CompendiumApi.V2.Model;
using Evritra.Modern.CoreTypes.Models.AppTagList;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.PublishedContent.Model;
using Evritra.PublishedContent.Model.Deserialized;
using Evritra.CompendiumApi.V2.Services;

namespace Evritra.PublishedContent.Services
{
    /// <summary>
    /// Holds one agent, one parser and four cached field lists per instance, so every call on the
    /// same instance shares that state, including the locale baked into the cached lists.
    /// </summary>
    public class CompendiumContentProvider : ICompendiumContentProvider
    {
        #region Properties
        /// <summary>
        /// Used as the query Count for the category, ID and search lookups; GetArticlesAsync treats
        /// a Count of 0 as no limit, so this value is what caps those results.
        /// </summary>
        private const int MaximumResultsToReturn = 100;
        /// <summary>
        /// Performs the post queries and returns raw JSON strings, which Deserialize turns into
        /// EvritraPost objects.
        /// </summary>
        private CompendiumAgent _agent;
        /// <summary>
        /// Converts posts to articles or coupons and decides, from machine information, app tags
        /// and version, whether an article applies to this system.
        /// </summary>
        private CompendiumDataParser _dataParser;
        /// <summary>
        /// Built together with _cachedCustomFieldList on the first GetCustomFields call; it holds
        /// the base fields plus the article template and the locale-specific translated title and
        /// body fields.
        /// </summary>
        private List<string> _cachedCustomFieldListIncludingLegacyTranslationFields;
        /// <summary>
        /// A separate copy of the base article fields only, so adding the translated fields to the
        /// other list does not change this one.
        /// </summary>
        private List<string> _cachedCustomFieldList;
        /// <summary>
        /// Coupon counterpart of the longer article list: the four coupon fields plus the
        /// locale-specific translated title and body.
        /// </summary>
        private List<string> _cachedCouponCustomFieldListIncludingLegacyTranslationFields;
        /// <summary>
        /// Copy of the four base coupon fields, taken before any translated fields are appended.
        /// </summary>
        private List<string> _cachedCouponCustomFieldList;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates its own agent and parser, so neither can be swapped out from outside the
        /// instance.
        /// </summary>
        public CompendiumContentProvider()
        {
            _agent = new CompendiumAgent();
            _dataParser = new CompendiumDataParser();
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Core article query: returns converted, applicable articles, or an empty or partial list
        /// when inputs are null or any step throws. The caller's parameters object is changed on
        /// the legacy and single-type paths, since IncludedFields and PostType are written into it.
        /// </summary>
        private async Task<List<EvritraArticle>> GetArticlesAsync(SearchParameters parameters,
                                                                    CompendiumRequiredValues requiredValues,
                                                                    MachineInformation machineInformation,
                                                                    AppAndTagCollection appTagCollection,
                                                                    Version currentVersion,
                                                                    CompendiumSubscriptionData subscriptionData)
        {
            var articles = new List<EvritraArticle>();

            // Both are dereferenced on every path below, so a null here skips the query entirely
            // and only logs.
            if (parameters != null && requiredValues != null)
            {
                try
                {
                    // A blank PostType means the caller wants ordinary articles, which exist under
                    // two content types; a set PostType, such as the category metadata type, is
                    // queried as a single type.
                    if (string.IsNullOrWhiteSpace(parameters.PostType))
                    {
                        // Check for localized articles first, then fall back to the legacy article type
                        var localizedParameters = parameters.Clone();
                        // Passing false selects the shorter field list without the translated
                        // title and body fields, which localized posts do not need.
                        localizedParameters.IncludedFields = GetCustomFields(false, machineInformation, subscriptionData);
                        // The language filter applies only to the localized query; the legacy
                        // query below is sent without it.
                        localizedParameters.LanguageId = requiredValues.LanguageId;
                        localizedParameters.IncludeBody = true;
                        // The clone keeps these overrides off the caller's object, which is reused
                        // as is for the legacy query.
                        localizedParameters.PostType = requiredValues.LocalizedArticleContentTypeId;

                        var localizedResponse = await _agent.GetPostsJsonAsync(requiredValues.PublisherId, localizedParameters);
                        // An empty response deserializes to null, and the foreach below then
                        // throws; the catch logs it and returns what has been collected so far.
                        var localizedData = Deserialize<IEnumerable<EvritraPost>>(localizedResponse);

                        // This localized pass adds every applicable post without checking Count,
                        // so only the legacy pass below is bounded by the limit.
                        foreach (EvritraPost data in localizedData)
                        {
                            // The false flag tells the parser this is a localized post rather than
                            // a legacy one.
                            EvritraArticle article = _dataParser.ConvertEvritraPostToEvritraArticleAsync(data, false);
                            if (_dataParser.IsArticleApplicableToSystem(article, machineInformation, appTagCollection, currentVersion))
                            {
                                articles.Add(article);
                            }
                        }

                        // The legacy query runs only when the localized pass came up short. For
                        // example, with Count 20 and 12 applicable localized articles, legacy
                        // posts are added until the list reaches 20; a Count of 0 means no limit,
                        // so legacy posts are always fetched.
                        if (articles.Count < parameters.Count || parameters.Count == 0)
                        {
                            // Legacy posts carry translations in custom fields, so the longer list
                            // with the template and the locale's translated title and body is
                            // requested.
                            parameters.IncludedFields = GetCustomFields(true, machineInformation, subscriptionData);
                            parameters.PostType = requiredValues.LegacyArticleContentTypeId;

                            var legacyResponse = await _agent.GetPostsJsonAsync(requiredValues.PublisherId, parameters);
                            var legacyData = Deserialize<IEnumerable<EvritraPost>>(legacyResponse);

                            foreach (EvritraPost data in legacyData)
                            {
                                // Checked before each conversion, so once the limit is reached the
                                // remaining legacy posts are skipped without being converted.
                                if (articles.Count < parameters.Count || parameters.Count == 0)
                                {
                                    EvritraArticle article = _dataParser.ConvertEvritraPostToEvritraArticleAsync(data, true);
                                    if (_dataParser.IsArticleApplicableToSystem(article, machineInformation, appTagCollection, currentVersion))
                                    {
                                        articles.Add(article);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Single-type posts are always converted as legacy posts and get the full
                        // field list, including the translated fields.
                        parameters.IncludedFields = GetCustomFields(true, machineInformation, subscriptionData);

                        var response = await _agent.GetPostsJsonAsync(requiredValues.PublisherId, parameters);
                        var data = Deserialize<IEnumerable<EvritraPost>>(response);
                        foreach (EvritraPost postData in data)
                        {
                            // Same limit rule as the legacy pass: stop adding at Count, or never
                            // stop when Count is 0.
                            if (articles.Count < parameters.Count || parameters.Count == 0)
                            {
                                EvritraArticle article = _dataParser.ConvertEvritraPostToEvritraArticleAsync(postData, true);
                                if (_dataParser.IsArticleApplicableToSystem(article, machineInformation, appTagCollection, currentVersion))
                                {
                                    articles.Add(article);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, from the request, deserialization, conversion or GUID parsing
                    // in the parser, ends here and the articles added before it are still
                    // returned.
                    Logger.Log(ex, "CompendiumContentProvider - Exception thrown while trying to retrieve articles");
                }
            }
            else
            {
                // Logs a synthetic exception instead of throwing, so callers always receive a
                // list, empty in this case.
                Logger.Log(new NullReferenceException("parameters or requiredValues is null"), "CompendiumContentProvider - Null parameters passed into GetArticlesAsync");
            }

            return articles;
        }

        /// <summary>
        /// ID-only counterpart of GetArticlesAsync: it follows the same localized-then-legacy order
        /// but requests no custom fields and applies no applicability filter, so it can return IDs
        /// of articles that GetArticlesAsync would drop.
        /// </summary>
        private async Task<List<Guid>> GetAllArticleIdsAsync(SearchParameters parameters, CompendiumRequiredValues requiredValues)
        {
            var articleIds = new List<Guid>();

            try
            {
                // parameters and requiredValues are not null-checked here; a null fails inside the
                // try and yields an empty list.
                if (string.IsNullOrWhiteSpace(parameters.PostType))
                {
                    // Check for localized articles first, then fall back to the legacy article type
                    var localizedParameters = parameters.Clone();
                    localizedParameters.PostType = requiredValues.LocalizedArticleContentTypeId;
                    localizedParameters.LanguageId = requiredValues.LanguageId;

                    var localizedResponse = await _agent.GetPostsJsonAsync(requiredValues.PublisherId, localizedParameters);
                    var localizedData = Deserialize<IEnumerable<EvritraPost>>(localizedResponse);

                    foreach (EvritraPost data in localizedData)
                    {
                        // Every post Id must be GUID text; the first one that is not makes the
                        // Guid constructor throw, and the catch returns the IDs collected so far.
                        articleIds.Add(new Guid(data.Id));
                    }

                    // Unlike the article path, every localized ID is kept, so the legacy query is
                    // skipped once the localized count reaches Count. For example, with Count 100
                    // and 40 localized IDs, all legacy IDs are appended, even past 100.
                    if (articleIds.Count < parameters.Count || parameters.Count == 0)
                    {
                        // Writes the legacy type into the caller's parameters, as in
                        // GetArticlesAsync.
                        parameters.PostType = requiredValues.LegacyArticleContentTypeId;

                        var legacyResponse = await _agent.GetPostsJsonAsync(requiredValues.PublisherId, parameters);
                        var legacyData = Deserialize<IEnumerable<EvritraPost>>(legacyResponse);

                        foreach (EvritraPost data in legacyData)
                        {
                            articleIds.Add(new Guid(data.Id));
                        }
                    }
                }
                else
                {
                    // A caller-supplied post type is queried once, with no fallback.
                    var response = await _agent.GetPostsJsonAsync(requiredValues.PublisherId, parameters);
                    var data = Deserialize<IEnumerable<EvritraPost>>(response);

                    foreach (EvritraPost postData in data)
                    {
                        articleIds.Add(new Guid(postData.Id));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "CompendiumContentProvider - Exception thrown while trying to retrieve article IDs");
            }

            return articleIds;
        }

        /// <summary>
        /// Returns articles tagged for this machine's family in the device-specific category, or an
        /// empty list when the family or that category ID is missing.
        /// </summary>
        private async Task<List<EvritraArticle>> GetFamilyTargetedArticlesAsync(MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion, CompendiumSubscriptionData subscriptionData)
        {
            List<EvritraArticle> articles = new List<EvritraArticle>();
            // Built fresh here, so the caller's own requiredValues is not passed in.
            CompendiumRequiredValues requiredValues = GetRequiredValues(subscriptionData, machineInformation);

            // Both the family value and the device-specific category are needed for the query;
            // without either, no request is made.
            if (requiredValues != null && requiredValues.MachineInfo != null && !String.IsNullOrWhiteSpace(requiredValues.MachineInfo.Family) && !String.IsNullOrWhiteSpace(requiredValues.DeviceSpecificContentCategoryId))
            {
                SearchParameters searchParams = new SearchParameters();

                var filters = new List<CustomFieldFilter>();
                // Server-side filter: only posts whose family custom field equals the machine's
                // family exactly are returned.
                filters.Add(new CustomFieldFilter() { FieldName = "Companion-Family", Value = requiredValues.MachineInfo.Family, Operator = CustomFieldOperator.Equals });
                searchParams.CustomFieldFilters = filters;

                // PostType is not assigned here; GetArticlesAsync branches on whether it is blank,
                // and Count is left at whatever SearchParameters starts with.
                searchParams.CategoryId = requiredValues.DeviceSpecificContentCategoryId;
          
                // Applicability filtering still runs on these posts, so a family match alone does
                // not guarantee inclusion.
                articles = await GetArticlesAsync(searchParams, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);
            }

            return articles;
        }

        /// <summary>
        /// Returns the cached field list; true gives the longer list with the article template and
        /// the translated title and body for the machine's language, false gives only the base
        /// fields. Both lists are built once per instance, so the locale from the first call
        /// decides the translated fields for every later call.
        /// </summary>
        private List<string> GetCustomFields(bool includeLegacyTranslationFields, MachineInformation machineInformation, CompendiumSubscriptionData subscriptionData)
        {
            // Rebuilds when either list is missing or empty; in practice this happens only on the
            // first call, because both lists are assigned non-empty below.
            if (_cachedCustomFieldListIncludingLegacyTranslationFields == null || _cachedCustomFieldListIncludingLegacyTranslationFields.Count < 1 ||
                _cachedCustomFieldList == null || _cachedCustomFieldList.Count < 1)
            {
                // Create a list of all the custom fields that reference non-localized content
                List<string> customFields = new List<string>();
                customFields.Add("Companion-AppTags");
                customFields.Add("Companion-Brand");
                customFields.Add("Companion-DontShowOnTheseFamilies");
                customFields.Add("Companion-ExpirationDate");
                customFields.Add("Companion-Family");
                customFields.Add("Companion-IsFeatured");
                customFields.Add("Companion-RestrictToTheseCountries");
                customFields.Add("Companion-ShowEverywhereButTheseCountries");
                customFields.Add("Companion-ShowXDaysAfterFirstBoot");
                customFields.Add("Companion-SubBrand");
                customFields.Add("Companion-RelatedArticleIDs");
                customFields.Add("Companion-Toast");
                // ToList takes a copy of the 12 base fields now, so the additions below reach only
                // the longer list (12 + 1 template + 2 translated = 15 fields).
                _cachedCustomFieldList = customFields.ToList();

                // Create a custom list of fields that will contain the user's language
                customFields.Add("Companion-ArticleTemplate");
                // The locale comes from the machine information passed in; a null
                // machineInformation makes the Locale read below throw.
                CompendiumRequiredValues requiredValues = GetRequiredValues(subscriptionData, machineInformation);
                string locale = requiredValues.MachineInfo.Locale;
                // Prefix matching on the locale: for example "fr-FR" picks the -fr fields and
                // "pt-BR" matches none of the prefixes and falls through to English.
                if (locale.StartsWith("en", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-en");
                    customFields.Add("Companion-TranslatedBody-en");
                }
                else if (locale.StartsWith("de", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-de");
                    customFields.Add("Companion-TranslatedBody-de");
                }
                else if (locale.StartsWith("es", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-es");
                    customFields.Add("Companion-TranslatedBody-es");
                }
                else if (locale.StartsWith("fr", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-fr");
                    customFields.Add("Companion-TranslatedBody-fr");
                }
                else if (locale.StartsWith("ja", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-ja");
                    customFields.Add("Companion-TranslatedBody-ja");
                }
                else if (locale.StartsWith("ru", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-ru");
                    customFields.Add("Companion-TranslatedBody-ru");
                }
                else if (locale.StartsWith("zh-Hans", StringComparison.OrdinalIgnoreCase))
                {
                    // Only a locale starting with zh-Hans gets Chinese fields; zh-Hant or plain zh
                    // falls through to English.
                    customFields.Add("Companion-TranslatedTitle-zh-hans");
                    customFields.Add("Companion-TranslatedBody-zh-hans");
                }
                else
                {
                    // Any unlisted language gets the English title and body fields.
                    customFields.Add("Companion-TranslatedTitle-en");
                    customFields.Add("Companion-TranslatedBody-en");
                }

                // Assigned last, after the shorter list, so both caches are set by the time this
                // block exits.
                _cachedCustomFieldListIncludingLegacyTranslationFields = customFields;
            }

            // Both branches return the shared cached list itself, so a caller that modifies the
            // returned list changes it for all later queries.
            return includeLegacyTranslationFields ? _cachedCustomFieldListIncludingLegacyTranslationFields : _cachedCustomFieldList;
        }

        /// <summary>
        /// Coupon version of GetCustomFields, built and cached once per instance in the same way,
        /// without the article template field.
        /// </summary>
        private List<string> GetCouponCustomFields(bool includeLegacyTranslationFields, MachineInformation machineInformation, CompendiumSubscriptionData subscriptionData)
        {
            if (_cachedCouponCustomFieldListIncludingLegacyTranslationFields == null || _cachedCouponCustomFieldListIncludingLegacyTranslationFields.Count < 1 ||
                _cachedCouponCustomFieldList == null || _cachedCouponCustomFieldList.Count < 1)
            {
                // Create a list of all the custom fields that reference non-localized content
                List<string> customFields = new List<string>();
                customFields.Add("Companion-ExpirationDate");
                // The English description field sits in the base list, so even the shorter coupon
                // list requests it for every locale.
                customFields.Add("Companion-TranslatedDescription-en");
                customFields.Add("Companion-CouponCode");
                customFields.Add("Companion-ExternalLink");
                // Copy of the four base fields; the locale fields below go only into the longer
                // list, which ends up with six.
                _cachedCouponCustomFieldList = customFields.ToList();

                // Create a custom list of fields that will contain the user's language
                CompendiumRequiredValues requiredValues = GetRequiredValues(subscriptionData, machineInformation);
                string locale = requiredValues.MachineInfo.Locale;
                if (locale.StartsWith("en", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-en");
                    customFields.Add("Companion-TranslatedBody-en");
                }
                else if (locale.StartsWith("de", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-de");
                    customFields.Add("Companion-TranslatedBody-de");
                }
                else if (locale.StartsWith("es", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-es");
                    customFields.Add("Companion-TranslatedBody-es");
                }
                else if (locale.StartsWith("fr", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-fr");
                    customFields.Add("Companion-TranslatedBody-fr");
                }
                else if (locale.StartsWith("ja", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-ja");
                    customFields.Add("Companion-TranslatedBody-ja");
                }
                else if (locale.StartsWith("ru", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-ru");
                    customFields.Add("Companion-TranslatedBody-ru");
                }
                else if (locale.StartsWith("zh-Hans", StringComparison.OrdinalIgnoreCase))
                {
                    customFields.Add("Companion-TranslatedTitle-zh-hans");
                    customFields.Add("Companion-TranslatedBody-zh-hans");
                }
                else
                {
                    customFields.Add("Companion-TranslatedTitle-en");
                    customFields.Add("Companion-TranslatedBody-en");
                }

                // Only GetCouponsAsync uses these lists, and it always asks for the longer one.
                _cachedCouponCustomFieldListIncludingLegacyTranslationFields = customFields;
            }

            // Returns the shared cached list itself rather than a copy.
            return includeLegacyTranslationFields ? _cachedCouponCustomFieldListIncludingLegacyTranslationFields : _cachedCouponCustomFieldList;
        }

        /// <summary>
        /// Turns a JSON string into T with DataContractJsonSerializer; a null, empty or whitespace
        /// string returns default(T), which is null for the list and post types used here.
        /// </summary>
        private static T Deserialize<T>(string rawJson)
        {
            T data = default(T);
            if (!String.IsNullOrWhiteSpace(rawJson))
            {
                // The string is written to the stream as UTF-16 bytes for the serializer to read
                // back.
                using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(rawJson)))
                {
                    var serializer = new DataContractJsonSerializer(typeof(T));
                    // Malformed JSON or a shape that does not match T throws here, and every
                    // caller catches and logs that.
                    data = (T)serializer.ReadObject(ms);
                }
            }

            return data;
        }
        #endregion

        #region CompendiumAppContent Methods
        /// <summary>
        /// Fetches one post by ID with the full translated field list and returns it as an article,
        /// or null when anything throws. No applicability filter is applied.
        /// </summary>
        public async Task<EvritraArticle> GetArticleAsync(string postId, MachineInformation machineInformation, CompendiumSubscriptionData subscriptionData)
        {
            EvritraArticle formattedPost = null;
            // Built outside the try, so a null subscriptionData throws to the caller instead of
            // being logged.
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);
            try
            {
                var parameters = new SearchParameters();
                // Always requests the longer list, because the post type, localized or legacy, is
                // known only after the response arrives.
                parameters.IncludedFields = GetCustomFields(true, machineInformation, subscriptionData);

                var response = await _agent.GetPostJsonAsync(requiredValues.PublisherId, postId, parameters);
                var data = Deserialize<EvritraPost>(response);
                // Only a post whose type ID matches the localized article type, ignoring case, is
                // converted as localized.
                if (data.Type != null && !String.IsNullOrWhiteSpace(data.Type.Id) && data.Type.Id.Equals(requiredValues.LocalizedArticleContentTypeId, StringComparison.OrdinalIgnoreCase))
                {
                    formattedPost = _dataParser.ConvertEvritraPostToEvritraArticleAsync(data, false);
                }
                else
                {
                    // Any other type, including a post with no type information, is converted as a
                    // legacy post.
                    formattedPost = _dataParser.ConvertEvritraPostToEvritraArticleAsync(data, true);
                }
            }
            catch (Exception ex)
            {
                // The post ID is put in the log message so the failing request can be told apart
                // from others.
                string errorMessage = "CompendiumContentProvider - Exception thrown while trying to retrieve article ID " + postId;
                Logger.Log(ex, errorMessage);
            }

            return formattedPost;
        }

        /// <summary>
        /// Returns up to MaximumResultsToReturn applicable articles in the category, with the
        /// localized-then-legacy lookup because PostType is left unset.
        /// </summary>
        public async Task<List<EvritraArticle>> GetArticlesInCategoryAsync(string categoryId,
                                                                            MachineInformation machineInformation,
                                                                            AppAndTagCollection appTagCollection,
                                                                            Version currentVersion,
                                                                            CompendiumSubscriptionData subscriptionData)
        {
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);
            var parameters = new SearchParameters();
            parameters.CategoryId = categoryId;
            // Sets the limit that the legacy pass in GetArticlesAsync enforces.
            parameters.Count = MaximumResultsToReturn;

            var articles = await GetArticlesAsync(parameters, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);
            return articles;
        }

        /// <summary>
        /// Returns at most numberOfArticles applicable articles in the category. For the exclusive
        /// category, family-targeted articles come first, followed by ordinary category articles.
        /// </summary>
        public async Task<List<EvritraArticle>> GetArticlesInCategoryAsync(string categoryId,
                                                                            int numberOfArticles,
                                                                            MachineInformation machineInformation,
                                                                            AppAndTagCollection appTagCollection,
                                                                            Version currentVersion,
                                                                            CompendiumSubscriptionData subscriptionData)
        {
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);
            var articles = new List<EvritraArticle>();

            // Equals is called on the subscription's exclusive category ID, so that value must not
            // be null; a null categoryId just compares as not equal.
            if (requiredValues.EvritraExclusiveCategoryId.Equals(categoryId, StringComparison.OrdinalIgnoreCase))
            {
                var parameters = new SearchParameters();
                parameters.CategoryId = categoryId;

                // Increase the query count to make sure there are enough articles (4 times as many as desired)
                // to ensure that filtering is possible without ending up with too few articles (and allow leeway for articles MRs)
                parameters.Count = numberOfArticles * 4;
                // Both tasks start before either is awaited, so the family query and the category
                // query run concurrently on the same agent, parser and field caches.
                var familyTargetedArticlesTask = GetFamilyTargetedArticlesAsync(machineInformation, appTagCollection, currentVersion, subscriptionData);
                var categoryArticlesTask = GetArticlesAsync(parameters, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);

                // Awaited in this order so the targeted articles are added to the result first and
                // survive the truncation below.
                List<EvritraArticle> targetedArticles = await familyTargetedArticlesTask;
                List<EvritraArticle> categoryArticles = await categoryArticlesTask;

                if (targetedArticles != null)
                {
                    articles.AddRange(targetedArticles);
                }

                if (categoryArticles != null)
                {
                    articles.AddRange(categoryArticles);
                }

                // Concatenation can exceed the limit, for example numberOfArticles 5 gives a query
                // Count of 20; 3 targeted plus 20 category articles is 23, cut to the 3 targeted
                // plus the first 2 category articles. Duplicates between the two lists are not
                // removed.
                if (articles != null && articles.Count > 0 && articles.Count > numberOfArticles)
                {
                    // GetRange keeps the first numberOfArticles entries in their existing order.
                    articles = articles.GetRange(0, numberOfArticles);
                }
            }
            else
            {
                var parameters = new SearchParameters();
                parameters.CategoryId = categoryId;

                // Increase the query count to make sure there are enough articles (4 times as many as desired)
                // to ensure that filtering is possible without ending up with too few articles (and allow leeway for articles MRs)
                parameters.Count = numberOfArticles * 4;

                // The inflated Count lets GetArticlesAsync return up to four times the requested
                // number before this trim.
                articles = await GetArticlesAsync(parameters, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);
                if (articles != null && articles.Count > 0 && articles.Count > numberOfArticles)
                {
                    articles = articles.GetRange(0, numberOfArticles);
                }
            }

            return articles;
        }

        /// <summary>
        /// Returns the IDs of up to MaximumResultsToReturn posts in the category through the
        /// localized-then-legacy lookup, without converting or filtering them.
        /// </summary>
        public async Task<List<Guid>> GetArticleIdsInCategoryAsync(string categoryId, CompendiumSubscriptionData subscriptionData, MachineInformation machineInformation)
        {
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);

            var parameters = new SearchParameters();
            parameters.CategoryId = categoryId;
            parameters.Count = MaximumResultsToReturn;

            // Passes no machine, tag or version information, so no applicability check happens on
            // this path.
            var articleIds = await GetAllArticleIdsAsync(parameters, requiredValues);
            return articleIds;
        }

        /// <summary>
        /// Recent articles are taken from the exclusive category with the caller's number as the
        /// limit; 0 means no limit in GetArticlesAsync.
        /// </summary>
        public async Task<List<EvritraArticle>> GetRecentArticlesAsync(int numberOfArticles,
                                                                        MachineInformation machineInformation,
                                                                        AppAndTagCollection appTagCollection,
                                                                        Version currentVersion,
                                                                        CompendiumSubscriptionData subscriptionData)
        {
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);
            var parameters = new SearchParameters();
            // Unlike the category overload, the count is not multiplied, so applicability
            // filtering can leave fewer than numberOfArticles.
            parameters.Count = numberOfArticles;
            parameters.CategoryId = requiredValues.EvritraExclusiveCategoryId;

            var articles = await GetArticlesAsync(parameters, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);
            return articles;
        }

        /// <summary>
        /// Runs a text search limited to the exclusive category and returns up to
        /// MaximumResultsToReturn applicable articles.
        /// </summary>
        public async Task<List<EvritraArticle>> GetArticleSearchResultsAsync(string searchTerm,
                                                                            MachineInformation machineInformation,
                                                                            AppAndTagCollection appTagCollection,
                                                                            Version currentVersion,
                                                                            CompendiumSubscriptionData subscriptionData)
        {
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);
            var parameters = new SearchParameters();
            // The term is passed to the agent unchanged; an empty term is still sent.
            parameters.SearchTerms = searchTerm;
            parameters.CategoryId = requiredValues.EvritraExclusiveCategoryId;
            parameters.Count = MaximumResultsToReturn;

            var articles = await GetArticlesAsync(parameters, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);
            return articles;
        }
        #endregion

        #region Legacy Content Methods
        /// <summary>
        /// Returns the GUIDs from category app settings that MachineEligibilityFilter accepts for
        /// this machine and version; runs synchronously and makes no requests.
        /// </summary>
        public List<Guid> GetApplicableCategoryIds(MachineInformation machineInformation, IEnumerable<Modern.CoreTypes.Models.Subscription.AppSetting> categoryAppSettingList, Version currentVersion)
        {
            var categoryIds = new List<Guid>();

            try
            {
                // A null settings list makes Any throw ArgumentNullException, which the catch
                // logs, returning an empty list.
                if (categoryAppSettingList.Any() && machineInformation != null)
                {
                    foreach (var appSetting in categoryAppSettingList)
                    {
                        // Settings are checked one by one, so the order of the returned IDs
                        // follows the order of the input list.
                        if (MachineEligibilityFilter.IsApplicable(appSetting, machineInformation, currentVersion))
                        {
                            if (!String.IsNullOrWhiteSpace(appSetting.Value))
                            {
                                // Applicable settings with blank values are skipped; a non-GUID
                                // value throws, which ends the loop and keeps only the IDs found
                                // before it.
                                categoryIds.Add(new Guid(appSetting.Value));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the partial list is returned rather than rethrown.
                Logger.Log(ex, "CompendiumContentProvider - Problem retrieving category IDs");
            }

            return categoryIds;
        }
        #endregion

        #region Content API methods
        /// <summary>
        /// Looks up the category's metadata post and returns it as an article, or null when none is
        /// found or its Id is blank.
        /// </summary>
        public async Task<EvritraArticle> GetCategoryInformationAsync(string categoryId,
                                                                        MachineInformation machineInformation,
                                                                        AppAndTagCollection appTagCollection,
                                                                        Version currentVersion,
                                                                        CompendiumSubscriptionData subscriptionData)
        {
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);
            EvritraArticle requestedCategory = null;
            var parameters = new SearchParameters();
            parameters.CategoryId = categoryId;
            // Setting PostType sends GetArticlesAsync down its single-type branch, so the metadata
            // post is converted as legacy with the full field list and must still pass the
            // applicability filter.
            parameters.PostType = requiredValues.CategoryMetadataContentTypeId;

            var articles = await GetArticlesAsync(parameters, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);

            if (articles.Count > 0)
            {
                // Only the first result is inspected; if it has a blank Id, null is returned even
                // when later entries exist.
                if (articles.ElementAt(0) != null && !String.IsNullOrWhiteSpace(articles.ElementAt(0).Id))
                {
                    requestedCategory = articles.ElementAt(0);
                }
            }

            return requestedCategory;
        }

        /// <summary>
        /// Same metadata lookup as GetCategoryInformationAsync, but returns only the translated
        /// title, or an empty string when there is no post or no title.
        /// </summary>
        public async Task<string> GetTranslatedCategoryTitleAsync(string categoryId,
                                                                    MachineInformation machineInformation,
                                                                    AppAndTagCollection appTagCollection,
                                                                    Version currentVersion,
                                                                    CompendiumSubscriptionData subscriptionData)
        {
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);
            var parameters = new SearchParameters();
            parameters.CategoryId = categoryId;
            parameters.PostType = requiredValues.CategoryMetadataContentTypeId;

            var articles = await GetArticlesAsync(parameters, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);

            // Empty string, not null, is the value callers get for every miss.
            string translatedTitle = string.Empty;
            if (articles.Count > 0)
            {
                if (articles.ElementAt(0) != null && !String.IsNullOrWhiteSpace(articles.ElementAt(0).Id))
                {
                    EvritraArticle requestedCategory = articles.ElementAt(0);

                    // The translated title was filled from the locale-specific custom field
                    // requested through the longer field list.
                    if (requestedCategory.ArticleSpecificProperties != null && !String.IsNullOrWhiteSpace(requestedCategory.ArticleSpecificProperties.TranslatedTitle))
                    {
                        translatedTitle = requestedCategory.ArticleSpecificProperties.TranslatedTitle;
                    }
                }
            }

            return translatedTitle;
        }

        /// <summary>
        /// Returns up to three applicable articles in the category that are flagged for toasting.
        /// </summary>
        public async Task<List<EvritraArticle>> GetToastedArticlesAsync(string categoryId,
                                                                        MachineInformation machineInformation,
                                                                        AppAndTagCollection appTagCollection,
                                                                        Version currentVersion,
                                                                        CompendiumSubscriptionData subscriptionData)
        {
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);
            var parameters = new SearchParameters();
            parameters.CategoryId = categoryId;
            // The limit of 3 is applied before the local filter below, so the result can hold
            // fewer than three.
            parameters.Count = 3;
            var filters = new List<CustomFieldFilter>();
            // The server-side filter asks only for posts whose toast field is 1.
            filters.Add(new CustomFieldFilter() { FieldName = "Companion-Toast", Value = "1", Operator = CustomFieldOperator.Equals });
            parameters.CustomFieldFilters = filters;

            var articles = await GetArticlesAsync(parameters, requiredValues, machineInformation, appTagCollection, currentVersion, subscriptionData);

            // The flag is checked again on the converted article, so a post the server returned
            // but the parser did not mark as toasted is dropped. This call is outside any try
            // block.
            var toastedList = articles.FindAll(a => a.ArticleSpecificProperties.IsToastedArticle == true);
            return toastedList;
        }

        /// <summary>
        /// Fetches coupon posts of the coupon metadata type in the category and converts them,
        /// without any applicability filtering.
        /// </summary>
        public async Task<List<EvritraCoupon>> GetCouponsAsync(string categoryId, CompendiumSubscriptionData subscriptionData, MachineInformation machineInformation)
        {
            List<EvritraCoupon> coupons = new List<EvritraCoupon>();
            var requiredValues = GetRequiredValues(subscriptionData, machineInformation);

            var parameters = new SearchParameters();
            parameters.CategoryId = categoryId;
            parameters.Count = 50; // Maximum number of coupons 
            // Read before the null check below, so a null subscriptionData throws in
            // GetRequiredValues first.
            parameters.PostType = requiredValues.CouponMetadataContentTypeId;

            // parameters is always non-null here, and GetRequiredValues never returns null, so in
            // practice this branch always runs.
            if (parameters != null && requiredValues != null)
            {
                try
                {
                    // Always the longer coupon list, so the locale's translated title and body are
                    // requested.
                    parameters.IncludedFields = GetCouponCustomFields(true, machineInformation, subscriptionData);

                    var response = await _agent.GetPostsJsonAsync(requiredValues.PublisherId, parameters);
                    var data = Deserialize<IEnumerable<EvritraPost>>(response);
                    foreach (EvritraPost postData in data)
                    {
                        // With Count fixed at 50, coupons past the fiftieth are not converted.
                        if(coupons.Count < parameters.Count || parameters.Count == 0)
                        { 
                            // Every coupon post is converted with the legacy flag set.
                            EvritraCoupon coupon = _dataParser.ConvertEvritraPostToEvritraCouponAsync(postData, true);
                            coupons.Add(coupon);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "CompendiumContentProvider - Exception thrown while trying to retrieve coupons");
                }
            }
            else
            {
                Logger.Log(new NullReferenceException("parameters or requiredValues is null"), "CompendiumContentProvider - Null parameters passed into GetArticlesAsync");
            }

            return coupons;
        }

        /// <summary>
        /// Copies the subscription IDs and the machine information into a new
        /// CompendiumRequiredValues on every call; it never returns null, but a null
        /// subscriptionData throws when its members are read.
        /// </summary>
        private CompendiumRequiredValues GetRequiredValues(CompendiumSubscriptionData subscriptionData, MachineInformation machineInformation)
        {
            // The exclusive category ID comes from the subscription's exclusive blog ID, and the
            // legacy article type comes from its plain article content type ID.
            return new CompendiumRequiredValues()
            {
                PublisherId = subscriptionData.CompendiumPublisherId,
                EvritraExclusiveCategoryId = subscriptionData.EvritraExclusiveBlogId,
                LegacyArticleContentTypeId = subscriptionData.ArticleContentTypeId,
                LocalizedArticleContentTypeId = subscriptionData.LocalizedArticleContentTypeId,
                CategoryMetadataContentTypeId = subscriptionData.CategoryMetadataContentTypeId,
                LanguageId = subscriptionData.LanguageId,
                DeviceSpecificContentCategoryId = subscriptionData.DeviceSpecificContentCategoryId,
                CouponMetadataContentTypeId = subscriptionData.CouponMetadataContentTypeId,
                MachineInfo = machineInformation
            };
        }
        #endregion
    }
}
