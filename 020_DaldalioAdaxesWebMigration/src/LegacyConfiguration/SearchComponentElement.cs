using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    /// Search settings. Each collection is optional, and the "as" casts return null rather than
    /// throw on a type mismatch.
    /// </summary>
    public class SearchComponentElement : ComponentElement
    {
        /// <summary>
        /// Default search properties to display when there are no additional user configuration available.
        /// </summary>
        [ConfigurationProperty("searchProperties", IsRequired = false, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(PropertyNameElementCollection))]
        public PropertyNameElementCollection SearchProperties => this["searchProperties"] as PropertyNameElementCollection;

        /// <summary>
        /// Object types that can be searched for.
        /// </summary>
        [ConfigurationProperty("searchForItems", IsRequired = false, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(SearchForItemElementCollection))]
        public SearchForItemElementCollection SearchForItems => this["searchForItems"] as SearchForItemElementCollection;

        /// <summary>
        /// Configuration of the alphabetical search.
        /// </summary>
        [ConfigurationProperty("alphabets", IsRequired = false, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(AlphabetElementCollection))]
        public AlphabetElementCollection Alphabets => this["alphabets"] as AlphabetElementCollection;
    }
}
