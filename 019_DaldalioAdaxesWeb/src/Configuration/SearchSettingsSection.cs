/*
 * Exposes the configuration section registered as daldalio.adaxes/searchSettings as a typed object
 * with three element collections: search properties, search-for items and alphabets. Each
 * collection property reads the base indexer under the same name its ConfigurationProperty
 * attribute declares, so the two strings must stay identical.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class SearchSettingsSection : ConfigurationSection
    {
        public const string SectionName = "daldalio.adaxes/searchSettings";

        public static SearchSettingsSection ReadOnlyInstance
        {
            // Calls ConfigurationManager.GetSection on each access and casts the result, so
            // callers get null when the configuration file does not declare this section.
            get { return (SearchSettingsSection)ConfigurationManager.GetSection(SectionName); }
        }

        [ConfigurationProperty("searchProperties", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(PropertyNameElementCollection))]
        public PropertyNameElementCollection SearchProperties
        {
            get
            {
                return (PropertyNameElementCollection)base["searchProperties"];
            }
        }

        [ConfigurationProperty("searchForItems", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(SearchForItemElementCollection))]
        public SearchForItemElementCollection SearchForItems
        {
            get
            {
                return (SearchForItemElementCollection)base["searchForItems"];
            }
        }

        [ConfigurationProperty("alphabets", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(AlphabetElementCollection))]
        public AlphabetElementCollection Alphabets
        {
            get
            {
                return (AlphabetElementCollection)base["alphabets"];
            }
        }
    }
}
