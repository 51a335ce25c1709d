/*
 * Turns deserialized Compendium posts into app article and coupon models, and decides whether a
 * parsed article should be shown on the current machine. ConvertEvritraPostToEvritraArticleAsync
 * copies the top-level post fields, then passes the post's Fields to ParseCustomProperties, which
 * builds the ArticleFilter lists, dates, flags and translation fallbacks.
 * IsArticleApplicableToSystem later reads those parsed properties with machine information, app
 * tags and the running app version to accept or reject the article. RemoveExtraCharacters and
 * GetBrandTypeForString normalize comma-separated field text for the parser and the version check.
 * No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evritra.CompendiumApi.V2.Model;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.Modern.CoreTypes.Models;
using Evritra.Modern.CoreTypes.Models.AppTagList;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.PublishedContent.Model;
using Evritra.PublishedContent.Model.Deserialized;

namespace Evritra.PublishedContent.Services
{
    /// <summary>
    /// Has no fields, so each method works only from its arguments and one instance can be reused
    /// for any number of posts.
    /// </summary>
    public class CompendiumDataParser
    {
        /// <summary>
        /// Takes an EvritraPost, coming from the deserializer, and converts it into a model that's easier for use in the app
        /// </summary>
        public EvritraArticle ConvertEvritraPostToEvritraArticleAsync(EvritraPost input, bool useLegacyTranslationFields)
        {
            // A null input returns this empty article instead of null.
            var evritraArticle = new EvritraArticle();

            if (input != null)
            {
                //Top level fields
                evritraArticle.Id = input.Id;
                // DefaultTitle and DefaultBody keep the raw post values; Title and Body are set
                // further down from either the translated legacy fields or these same values.
                evritraArticle.DefaultTitle = input.Title;
                evritraArticle.DefaultBody = input.Body;
                evritraArticle.FeaturedImage = input.FeaturedImage;
                evritraArticle.PublishDate = input.PublishDate;
                evritraArticle.Url = input.Url;
                evritraArticle.Author = input.Author.Name;

                //this has to do with the bad wordpress code we have that can produce GUIs, it replaces the http protocol at the beginning with https so that the files will load
                if (!string.IsNullOrWhiteSpace(evritraArticle.FeaturedImage))
                {
                    if (evritraArticle.FeaturedImage.StartsWith("//") ||
                        evritraArticle.FeaturedImage.StartsWith(@"\"))
                        evritraArticle.FeaturedImage = "https:" + evritraArticle.FeaturedImage;
                    else if (!evritraArticle.FeaturedImage.Substring(0, 5).Equals("https"))
                        evritraArticle.FeaturedImage = "https" + evritraArticle.FeaturedImage.Substring(4);
                }

                // ContentTypeId keeps its default when the post carries no type.
                if (input.Type != null)
                    evritraArticle.ContentTypeId = input.Type.Id;

                //grab the slug from the url
                evritraArticle.Slug = input.Url.Substring(22);

                //parse out the category IDs
                var categoryIds = new List<string>();
                // CategoryIds is set to an empty list rather than null when the post has no
                // categories, so readers can enumerate it directly.
                if (input.Categories != null && input.Categories.Any())
                {
                    foreach (var c in input.Categories)
                    {
                        categoryIds.Add(c.Id);
                    }
                }
                evritraArticle.CategoryIds = categoryIds;

                //custom properties - our internal app values
                try
                {
                    // Legacy mode takes Title and Body from the translated fields chosen by
                    // ParseCustomProperties' fallback; otherwise the top-level post values are
                    // used and that fallback is skipped. If parsing throws, the exception is
                    // logged and ArticleSpecificProperties, Title and Body keep their defaults.
                    if (useLegacyTranslationFields)
                    {
                        evritraArticle.ArticleSpecificProperties = ParseCustomProperties(input.Fields, false);
                        // When none of the translated titles has text, Title stays empty here and
                        // IsArticleApplicableToSystem will reject the article.
                        evritraArticle.Title = evritraArticle.ArticleSpecificProperties.TranslatedTitle;
                        evritraArticle.Body = evritraArticle.ArticleSpecificProperties.TranslatedBody;
                    }
                    else
                    {
                        evritraArticle.ArticleSpecificProperties = ParseCustomProperties(input.Fields, true);
                        evritraArticle.Title = input.Title;
                        evritraArticle.Body = input.Body;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "Exception thrown trying to read in custom properties for post ID " + input.Id);
                }
            }

            return evritraArticle;
        }

        /// <summary>
        /// Determines if an article should be filtered out, based on the machine information and editorial-set filters
        /// </summary>
        public bool IsArticleApplicableToSystem(EvritraArticle article, MachineInformation machineInformation, AppAndTagCollection appTagCollection, Version currentVersion)
        {
            // Starts as applicable and each failed check only clears the flag; nothing returns
            // early, so later checks still run and log after a rejection.
            bool returnValue = true;

            //no title - no soup for you!
            if (string.IsNullOrWhiteSpace(article.Title))
                returnValue = false;

            //check for expiration, if the article has one
            if (DateTime.Compare(article.ArticleSpecificProperties.ExpirationDate, DateTime.MinValue) != 0)
            {
                // An ExpirationDate equal to DateTime.MinValue is treated as no expiration; a set
                // date earlier than local now rejects, so an expiration of yesterday hides the
                // article today.
                if (DateTime.Compare(article.ArticleSpecificProperties.ExpirationDate, DateTime.Now) < 0)
                    returnValue = false;
            }
            //else, no expiration was set, lets just assume this article is evergreen

            //perform filtering checks
            try
            {
                // Machine-based checks run only when machine information is supplied; a null value
                // is logged and leaves the flag unchanged, so it does not reject on its own.
                if (machineInformation != null)
                {
                    //machine info specific filtering
                    if (article.ArticleSpecificProperties.ShowXDaysAfterFirstBoot > 0)
                    {
                        // An unknown first-run date (the default DateTimeOffset) hides any article
                        // with a positive day delay.
                        if (machineInformation.FirstRunDate != default(DateTimeOffset))
                        {
                            // DateTime drops the offset, so the first-run clock time is compared
                            // with local now. Example: with ShowXDaysAfterFirstBoot 7 and a first
                            // run three days ago, now is before first run plus 7 days, so the
                            // article stays hidden for four more days.
                            var firstRunDatePlusX = machineInformation.FirstRunDate.DateTime.AddDays(article.ArticleSpecificProperties.ShowXDaysAfterFirstBoot);
                            if (DateTime.Compare(DateTime.Now, firstRunDatePlusX) < 0)
                                returnValue = false;
                        }
                        else
                        {
                            returnValue = false;
                        }
                    }

                    //filter by AppTags
                    var tagKeyList = AppAndTagCollection.ExtractCollecitonOfKeys(appTagCollection);
                    // The app tag keys and machine information are matched against the
                    // ArticleFilter built in ParseCustomProperties; an exception from the match
                    // counts as not applicable instead of letting the article through.
                    var fedBackResult = false;
                    try
                    {
                        fedBackResult = MachineEligibilityFilter.IsApplicable(article.ArticleSpecificProperties.Filter, machineInformation, tagKeyList);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, "Article " + article.Id + " was deemed not applicable");
                        fedBackResult = false;
                    }

                    if (!fedBackResult)
                        returnValue = false;
                }
                else
                {
                    Logger.Log(new NullReferenceException("machineInformation is null"), "System information was null when attempting to filter a Compendium article");
                }
            }
            catch (Exception ex)
            {
                // Any other failure in the machine checks is logged and leaves the flag as it
                // stood at that point.
                Logger.Log(ex, "Exception thrown while trying to do machine information-based Compendium article filtering");
            }

            //filter by app versioning
            if (!string.IsNullOrWhiteSpace(article.ArticleSpecificProperties.TargetAppVersion))
            {
                // TargetAppVersion is stripped of quotes and brackets and parsed as a
                // System.Version; the article is rejected when the running version is lower.
                // Example: "[\"2.5\"]" becomes "2.5", so 2.4.1 rejects while 2.5.0 passes, since
                // 2.5 has no build part and compares below 2.5.0. An unparsable value is logged
                // and does not reject.
                try
                {
                    var article_version = new Version(this.RemoveExtraCharacters(article.ArticleSpecificProperties.TargetAppVersion));

                    if (currentVersion < article_version)
                        returnValue = false;
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "Exception thrown performing TargetAppVersion filtering");
                }
            }
            
            return returnValue;
        }

        /// <summary>
        /// Takes an EvritraPost, coming from the deserializer, and converts it into a model that's easier for use in the app
        /// </summary>
        public EvritraCoupon ConvertEvritraPostToEvritraCouponAsync(EvritraPost input, bool useLegacyTranslationFields)
        {
            // Unlike the article path, coupon fields are read straight from input.Fields with no
            // ParseCustomProperties step, and the title comes only from TranslatedTitleEn.
            var evritraCoupon = new EvritraCoupon();
            
            if (input != null)
            {
                evritraCoupon.Id = input.Id;

                //custom property fields
                evritraCoupon.CouponCode = input.Fields.CouponCode;
                evritraCoupon.Title = input.Fields.TranslatedTitleEn;
                evritraCoupon.Description = input.Fields.Description;
                // Convert.ToDateTime parses with the current culture, and in the output format
                // each "/" is the current culture's date separator, so the text is month, day,
                // year in that order.
                evritraCoupon.EndDate = Convert.ToDateTime(input.Fields.ExpirationDate).ToString("MM/dd/yyyy");
                // A null ExpirationDate converts to DateTime.MinValue, which makes IsExpired true.
                evritraCoupon.IsExpired = DateTime.Now > Convert.ToDateTime(input.Fields.ExpirationDate);
                evritraCoupon.FeaturedImage = input.FeaturedImage;
                evritraCoupon.ShopNowUrl = input.Fields.ShopURL;

                //this has to do with the bad wordpress code we have that can produce GUIs, it replaces the http protocol at the beginning with https so that the files will load
                if (!string.IsNullOrWhiteSpace(evritraCoupon.FeaturedImage))
                {
                    // Same https normalization as for articles: "//" or backslash values get
                    // "https:" prepended, other non-https values get their first four characters
                    // replaced.
                    if (evritraCoupon.FeaturedImage.StartsWith("//") ||
                        evritraCoupon.FeaturedImage.StartsWith(@"\"))
                        evritraCoupon.FeaturedImage = "https:" + evritraCoupon.FeaturedImage;
                    else if (!evritraCoupon.FeaturedImage.Substring(0, 5).Equals("https"))
                        evritraCoupon.FeaturedImage = "https" + evritraCoupon.FeaturedImage.Substring(4);
                }
            }

            return evritraCoupon;
        }

        /// <summary>
        /// Builds CustomProperties from the raw post fields. Filter is always created, but each of
        /// its collections stays null unless the matching field has text, so a null collection
        /// means the field was blank.
        /// </summary>
        private CustomProperties ParseCustomProperties(EvritraFields inputProperties, bool ignoreLegacyTranslationFields)
        {
            var customProperties = new CustomProperties();
            //filter components
            customProperties.Filter = new ArticleFilter();

            // A null field set returns properties holding only the empty ArticleFilter.
            if(inputProperties != null)
            {
                //Brand
                if (!String.IsNullOrWhiteSpace(inputProperties.Brand))
                {
                    // The value is cleaned of brackets and quotes and split on commas, so
                    // [\"x\",\"y\"] gives x and y. Parts are not trimmed and not skipped when
                    // empty, so " y" or a trailing comma's empty part becomes BrandType.Unknown.
                    var brandValue = RemoveExtraCharacters(inputProperties.Brand);
                    customProperties.Filter.BrandCollection = new List<ArticleFilter.ArticleNegatableBrand>();

                    foreach (var brand_string in brandValue.Split(','))
                    {
                        var brand_type = this.GetBrandTypeForString(brand_string);
                        customProperties.Filter.BrandCollection.Add(new ArticleFilter.ArticleNegatableBrand(false, brand_type));
                    }
                }

                //SubBrand
                if (!string.IsNullOrWhiteSpace(inputProperties.SubBrand))
                {
                    // Unlike brands, blank parts are skipped; surrounding spaces on each part stay
                    // because only the whole string is trimmed.
                    var subBrandValue = RemoveExtraCharacters(inputProperties.SubBrand);
                    customProperties.Filter.SubBrandCollection = new List<ArticleFilter.ArticleNegatableString>();

                    foreach (var subBrand in subBrandValue.Split(','))
                    {
                        if(!string.IsNullOrWhiteSpace(subBrand))
                            customProperties.Filter.SubBrandCollection.Add(new ArticleFilter.ArticleNegatableString(false, subBrand));
                    }
                }
                
                //Family - Show Only List
                if (!string.IsNullOrWhiteSpace(inputProperties.Family))
                {
                    // Family is split as given, without RemoveExtraCharacters, so any brackets or
                    // quotes remain part of the names; these entries are not negated and form the
                    // show-only list.
                    customProperties.Filter.FamilyCollection = new List<ArticleFilter.ArticleNegatableString>();

                    foreach (var family in inputProperties.Family.Split(','))
                    {
                        if (!string.IsNullOrWhiteSpace(family))
                            customProperties.Filter.FamilyCollection.Add(new ArticleFilter.ArticleNegatableString(false, family));
                    }
                }

                //Family - Hide List
                if (!string.IsNullOrWhiteSpace(inputProperties.DontShowOnTheseFamilies))
                {
                    //Adding a hide list to the same filter, since we are utilizing the capability of negation of filtering
                    if (customProperties.Filter.FamilyCollection == null)
                        customProperties.Filter.FamilyCollection = new List<ArticleFilter.ArticleNegatableString>();

                    // Hide entries are appended to the same FamilyCollection with negation set, so
                    // one list can mix shown and hidden families.
                    foreach (var family in inputProperties.DontShowOnTheseFamilies.Split(','))
                    {
                        if (!string.IsNullOrWhiteSpace(family))
                            customProperties.Filter.FamilyCollection.Add(new ArticleFilter.ArticleNegatableString(true, family));
                    }
                }

                //Country - Show Only List
                if (!string.IsNullOrWhiteSpace(inputProperties.RestrictToTheseCountries))
                {
                    // Both country blocks share CountryCollection; when both the show-only and
                    // hide lists are set, the second block appends to the list built by the
                    // first.
                    if (customProperties.Filter.CountryCollection == null)
                        customProperties.Filter.CountryCollection = new List<ArticleFilter.ArticleNegatableString>();

                    // Country values are cleaned of brackets and quotes before splitting, unlike
                    // the family lists.
                    foreach (var country in this.RemoveExtraCharacters(inputProperties.RestrictToTheseCountries).Split(','))
                    {
                        if (!string.IsNullOrWhiteSpace(country))
                            customProperties.Filter.CountryCollection.Add(new ArticleFilter.ArticleNegatableString(false, country));
                    }
                }

                //Country - Hide List
                if (!string.IsNullOrWhiteSpace(inputProperties.ShowEverywhereButTheseCountries))
                {
                    //Adding a hide list to the same filter, since we are utilizing the capability of negation of filtering
                    if (customProperties.Filter.CountryCollection == null)
                        customProperties.Filter.CountryCollection = new List<ArticleFilter.ArticleNegatableString>();

                    // Hide-list countries are added with negation set, after any show-only
                    // countries from the block above.
                    foreach (var country in this.RemoveExtraCharacters(inputProperties.ShowEverywhereButTheseCountries).Split(','))
                    {
                        if (!string.IsNullOrWhiteSpace(country))
                            customProperties.Filter.CountryCollection.Add(new ArticleFilter.ArticleNegatableString(true, country));
                    }
                }

                //destroyDate / expirationDate
                if (!string.IsNullOrWhiteSpace(inputProperties.ExpirationDate))
                {
                    // A new DateTimeFormatInfo is culture-independent, and only its short date
                    // pattern is set to year-month-day. On a parse failure ExpirationDate keeps
                    // its default, which IsArticleApplicableToSystem treats as no expiration when
                    // that default is DateTime.MinValue.
                    try
                    {
                        //explicitly setting the date formatting for the incoming date string, to ensure a proper date parse
                        var provider = new DateTimeFormatInfo();
                        provider.ShortDatePattern = "yyyy-MM-dd";
                        var parsedDate = DateTime.Parse(inputProperties.ExpirationDate, provider);
                        customProperties.ExpirationDate = parsedDate;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, "Exception thrown trying to parse the date, likely an invalid format");
                    }
                }

                //show X days after first boot
                if (!string.IsNullOrWhiteSpace(inputProperties.ShowXDaysAfterFirstBoot))
                {
                    try
                    {
                        // Convert.ToInt32 accepts only whole-number text; a value such as "3 days"
                        // throws, is logged, and leaves the default so no delay applies.
                        customProperties.ShowXDaysAfterFirstBoot = Convert.ToInt32(inputProperties.ShowXDaysAfterFirstBoot);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, "Exception thrown trying to parse the 'show after X days' field, likely an invalid format");
                    }
                }

                //appTags
                if (!string.IsNullOrWhiteSpace(inputProperties.AppTags))
                {
                    customProperties.Filter.TagCollection = new List<ArticleFilter.ArticleNegatableKeyValuePair>();

                    // Each entry may start with "!" to negate it and may hold key|value. Example:
                    // "!color|red" gives a negated key "color" with value "red"; "beta" gives key
                    // "beta" with a null value. Entries are not trimmed, so " beta" keeps its
                    // space.
                    foreach (var appTag in inputProperties.AppTags.Split(','))
                    {
                        //explicitly ignore empty split results
                        if (!string.IsNullOrWhiteSpace(appTag))
                        {
                            string enteredAppTagKey = appTag;
                            string enteredAppTagValue = null;
                            bool shouldPerformNegation = false;

                            //check for negation prefix (aka !)
                            if (enteredAppTagKey.StartsWith("!"))
                            {
                                shouldPerformNegation = true;
                                enteredAppTagKey = enteredAppTagKey.Substring(1);
                            }

                            //check for KVP scenario
                            if (enteredAppTagKey.Contains("|"))
                            {
                                // IndexOf finds the first bar, so "a|b|c" yields key "a" and value
                                // "b|c".
                                var index = enteredAppTagKey.IndexOf("|");
                                enteredAppTagValue = enteredAppTagKey.Substring(index + 1);
                                enteredAppTagKey = enteredAppTagKey.Substring(0, index);
                            }

                            customProperties.Filter.TagCollection.Add(new ArticleFilter.ArticleNegatableKeyValuePair(shouldPerformNegation, enteredAppTagKey, enteredAppTagValue));
                        }
                    }
                }

                //IsFeatured flag for AppGalleryPage
                if(!string.IsNullOrWhiteSpace(inputProperties.IsFeatured))
                {
                    // Only the exact text "1" turns the flag on; any other non-blank text,
                    // including "true", turns it off, and a blank value leaves the default.
                    if(inputProperties.IsFeatured.Equals("1"))
                    {
                        customProperties.IsFeatured = true;
                    }
                    else
                    {
                        customProperties.IsFeatured = false;
                    }
                }

                // Toast
                if (!string.IsNullOrWhiteSpace(inputProperties.Toast))
                {
                    // Same rule as IsFeatured: exactly "1" is on, other non-blank text is off.
                    if (inputProperties.Toast.Equals("1"))
                    {
                        customProperties.IsToastedArticle = true;
                    }
                    else
                    {
                        customProperties.IsToastedArticle = false;
                    }
                }

                //article template id
                if(!string.IsNullOrWhiteSpace(inputProperties.ArticleTemplate))
                {
                    // Stored as given, with no cleaning or validation.
                    customProperties.Template = inputProperties.ArticleTemplate;
                }

                //App version targeting
                if(!string.IsNullOrWhiteSpace(inputProperties.TargetAppVersion))
                {
                    // Kept raw here; quotes and brackets are removed only when
                    // IsArticleApplicableToSystem parses it.
                    customProperties.TargetAppVersion = inputProperties.TargetAppVersion;
                }

                //related articles
                if (!string.IsNullOrWhiteSpace(inputProperties.RelatedArticleIDs))
                {
                    // A single malformed GUID throws from the Guid constructor and discards the
                    // whole list; empty GUIDs are dropped, and the property is set only when at
                    // least one ID remains.
                    try
                    {
                        var relatedArticleIDs = new List<Guid>();
                        string[] ids = inputProperties.RelatedArticleIDs.Split(',');
                        foreach (var idString in ids)
                        {
                            if (!string.IsNullOrWhiteSpace(idString))
                            {
                                var g = new Guid(idString);
                                if (g != Guid.Empty)
                                    relatedArticleIDs.Add(g);
                            }
                        }

                        if (relatedArticleIDs.Count > 0)
                            customProperties.RelatedArticleIDs = relatedArticleIDs;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(ex, ("Exception thrown trying to parse related article IDs - " + inputProperties.TranslatedTitleEn));
                    }
                }

                //Fall backs if the top level, and potentially obsolete, Title and Body properties are not set
                if (!ignoreLegacyTranslationFields)
                {
                    // Takes the first non-blank translated title in the order En, De, Es, Fr, Ja,
                    // Ru, ZhHans and copies that language's body with it, even when the body is
                    // blank.
                    if (string.IsNullOrWhiteSpace(customProperties.TranslatedTitle) && !string.IsNullOrWhiteSpace(inputProperties.TranslatedTitleEn))
                    {
                        customProperties.TranslatedTitle = inputProperties.TranslatedTitleEn;
                        customProperties.TranslatedBody = inputProperties.TranslatedBodyEn;
                    }
                    else if (string.IsNullOrWhiteSpace(customProperties.TranslatedTitle) && !string.IsNullOrWhiteSpace(inputProperties.TranslatedTitleDe))
                    {
                        customProperties.TranslatedTitle = inputProperties.TranslatedTitleDe;
                        customProperties.TranslatedBody = inputProperties.TranslatedBodyDe;
                    }
                    else if (string.IsNullOrWhiteSpace(customProperties.TranslatedTitle) && !string.IsNullOrWhiteSpace(inputProperties.TranslatedTitleEs))
                    {
                        customProperties.TranslatedTitle = inputProperties.TranslatedTitleEs;
                        customProperties.TranslatedBody = inputProperties.TranslatedBodyEs;
                    }
                    else if (string.IsNullOrWhiteSpace(customProperties.TranslatedTitle) && !string.IsNullOrWhiteSpace(inputProperties.TranslatedTitleFr))
                    {
                        customProperties.TranslatedTitle = inputProperties.TranslatedTitleFr;
                        customProperties.TranslatedBody = inputProperties.TranslatedBodyFr;
                    }
                    else if (string.IsNullOrWhiteSpace(customProperties.TranslatedTitle) && !string.IsNullOrWhiteSpace(inputProperties.TranslatedTitleJa))
                    {
                        customProperties.TranslatedTitle = inputProperties.TranslatedTitleJa;
                        customProperties.TranslatedBody = inputProperties.TranslatedBodyJa;
                    }
                    else if (string.IsNullOrWhiteSpace(customProperties.TranslatedTitle) && !string.IsNullOrWhiteSpace(inputProperties.TranslatedTitleRu))
                    {
                        customProperties.TranslatedTitle = inputProperties.TranslatedTitleRu;
                        customProperties.TranslatedBody = inputProperties.TranslatedBodyRu;
                    }
                    else if (string.IsNullOrWhiteSpace(customProperties.TranslatedTitle) && !string.IsNullOrWhiteSpace(inputProperties.TranslatedTitleZhHans))
                    {
                        customProperties.TranslatedTitle = inputProperties.TranslatedTitleZhHans;
                        customProperties.TranslatedBody = inputProperties.TranslatedBodyZhHans;
                    }
                }
            }

            return customProperties;
        }

        private string RemoveExtraCharacters(string input)
        {
            // Trim runs first, so spaces outside the brackets go while spaces inside stay; every
            // double quote is removed, then leading "[" and trailing "]" characters. Example: "
            // [\"1.2\"] " becomes "1.2". Callers check for blank text first, since a null input
            // throws.
            input = input.Trim();
            input = input.Replace("\"", "");
            input = input.TrimStart('[');
            input = input.TrimEnd(']');

            return input;
        }

        private BrandType GetBrandTypeForString(string input)
        {
            // Compares case-insensitively with seven enum member names; padded text or a name
            // outside those seven returns BrandType.Unknown.
            var returnValue = BrandType.Unknown;

            if (input.Equals(BrandType.Motorola.ToString(), StringComparison.OrdinalIgnoreCase))
                returnValue = BrandType.Motorola;

            else if (input.Equals(BrandType.Evritra.ToString(), StringComparison.OrdinalIgnoreCase))
                returnValue = BrandType.Evritra;

            else if (input.Equals(BrandType.EvritraNorthAmerica.ToString(), StringComparison.OrdinalIgnoreCase))
                returnValue = BrandType.EvritraNorthAmerica;

            else if (input.Equals(BrandType.TB.ToString(), StringComparison.OrdinalIgnoreCase))
                returnValue = BrandType.TB;

            else if (input.Equals(BrandType.Android.ToString(), StringComparison.OrdinalIgnoreCase))
                returnValue = BrandType.Android;

            else if (input.Equals(BrandType.Samsung.ToString(), StringComparison.OrdinalIgnoreCase))
                returnValue = BrandType.Samsung;

            else if (input.Equals(BrandType.LeapDroid.ToString(), StringComparison.OrdinalIgnoreCase))
                returnValue = BrandType.LeapDroid;

            return returnValue;
        }
    }
}
