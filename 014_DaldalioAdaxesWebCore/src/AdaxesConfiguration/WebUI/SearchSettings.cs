using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Search;
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Encapsulates webworkspace 's settings for search.
    /// </summary>
    [Serializable]
    public class SearchSettings
    {
        private ReadOnlyCollection<SearchObjectType> quickSearchObjectTypes;
        private ReadOnlyCollection<SearchObjectType> advancedSearchObjectTypes;
        private ReadOnlyCollection<string> advancedSearchProperties;
        private ReadOnlyCollection<SearchObjectType> alphabeticalSearchObjectTypes;
        private ReadOnlyCollection<SearchAlphabet> alphabeticalSearchAlphabets;

        /// <summary>
        /// Every null array becomes an empty collection, so none of the five properties is ever
        /// null. The arrays are wrapped without copying and their elements are not checked, so null
        /// entries are kept.
        /// </summary>
        public SearchSettings(SearchObjectType[] quickSearchObjectTypes, SearchObjectType[] advancedSearchObjectTypes, string[] advancedSearchProperties,
            SearchObjectType[] alphabeticalSearchObjectTypes, SearchAlphabet[] alphabeticalSearchAlphabets)
        {
            // The object type lists for quick, advanced and alphabetical search are independent.
            // The same type may appear in any of them.
            this.quickSearchObjectTypes = new ReadOnlyCollection<SearchObjectType>(quickSearchObjectTypes ?? Array.Empty<SearchObjectType>());
            this.advancedSearchObjectTypes = new ReadOnlyCollection<SearchObjectType>(advancedSearchObjectTypes ?? Array.Empty<SearchObjectType>());
            this.advancedSearchProperties = new ReadOnlyCollection<string>(advancedSearchProperties ?? Array.Empty<string>());
            this.alphabeticalSearchObjectTypes = new ReadOnlyCollection<SearchObjectType>(alphabeticalSearchObjectTypes ?? Array.Empty<SearchObjectType>());
            this.alphabeticalSearchAlphabets = new ReadOnlyCollection<SearchAlphabet>(alphabeticalSearchAlphabets ?? Array.Empty<SearchAlphabet>());
        }

        /// <summary>
        /// Gets a collection of object type settings for quick search.
        /// </summary>
        public ReadOnlyCollection<SearchObjectType> QuickSearchObjectTypes => quickSearchObjectTypes;

        /// <summary>
        /// Gets a collection of object type settings for advanced search.
        /// </summary>
        public ReadOnlyCollection<SearchObjectType> AdvancedSearchObjectTypes => advancedSearchObjectTypes;

        /// <summary>
        /// Gets an collection of attribute names that should be used for advanced search.
        /// </summary>
        public ReadOnlyCollection<string> AdvancedSearchProperties => advancedSearchProperties;

        /// <summary>
        /// Gets a collection of object type settings for alphabetical search.
        /// </summary>
        public ReadOnlyCollection<SearchObjectType> AlphabeticalSearchObjectTypes => alphabeticalSearchObjectTypes;

        /// <summary>
        /// Gets a collection of alphabetical search settings.
        /// </summary>
        public ReadOnlyCollection<SearchAlphabet> AlphabeticalSearchAlphabets => alphabeticalSearchAlphabets;
    }
}
