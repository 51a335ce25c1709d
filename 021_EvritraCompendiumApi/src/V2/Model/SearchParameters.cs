using System.Linq;
using System.Collections.Generic;

namespace Evritra.CompendiumApi.V2.Model
{
    public sealed class SearchParameters
    {
        /// <summary>
        /// Shallow copy, except that the filter list is copied into a new list. The filters
        /// themselves are still shared, and IncludedFields is shared too.
        /// </summary>
        public SearchParameters Clone()
        {
            SearchParameters clone = ( SearchParameters )this.MemberwiseClone();

            //deep copy the custom property filters (this is the only class that is referenced in this object
            if( this.CustomFieldFilters != null && this.CustomFieldFilters.Count() > 0 )
                clone.CustomFieldFilters = this.CustomFieldFilters.ToList();

            return clone;
        }

        /// <summary>
        /// Page size; 0 leaves it out of the query.
        /// </summary>
        public int Count { get; set; } //page size

        public string CategoryId { get; set; } //technically a category

        public string PostType { get; set; } //post metadata

        //fields
        public IEnumerable<string> IncludedFields { get; set; } //only for focused fetches
        public IEnumerable<CustomFieldFilter> CustomFieldFilters { get; set; }

        public string SearchTerms { get; set; }
        public string LanguageId { get; set; }
        public string Persona { get; set; }

        //additional fields (this is the list)
        public bool IncludeBody { get; set; }
        /// <summary>
        /// Ignored when IncludeBody is also set.
        /// </summary>
        public bool IncludeBodyText { get; set; }
        public bool IncludePersona { get; set; }
        public bool IncludeLanguage { get; set; }
    }
}
