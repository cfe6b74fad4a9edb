using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>Provides a strongly typed reference to the configuration element.</summary>
    public class SearchComponentElement: ComponentElement
    {
        /// <summary>
        /// Gets the configuration section collection of searchable properties.
        /// </summary>
        /// <value>The configuration section collection searchable properties.</value>
        [ConfigurationProperty("searchProperties", IsDefaultCollection=false)]
        [ConfigurationCollection(typeof(PropertyNameElementCollection))]
        public PropertyNameElementCollection SearchProperties
        {
            get
            {
                // The configuration system creates the collection, so this is not null even when
                // the element is absent from the file.
                return (PropertyNameElementCollection)this["searchProperties"];
            }
        }

        /// <summary>
        /// Gets the configuration section collection of classes that can be searched for.
        /// </summary>
        /// <value>The configuration section collection classes that can be searched for.</value>
        [ConfigurationProperty("searchForItems", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(SearchForItemElementCollection))]
        public SearchForItemElementCollection SearchForItems
        {
            get
            {
                // Reads the same way as searchProperties; the key string must match the attribute
                // name above.
                return (SearchForItemElementCollection)this["searchForItems"];
            }
        }

        /// <summary>
        /// Gets the configuration section collection of available alphabets.
        /// </summary>
        /// <value>The configuration section collection of available alphabets.</value>
        [ConfigurationProperty("alphabets", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(AlphabetElementCollection))]
        public AlphabetElementCollection Alphabets
        {
            get
            {
                // Reads the same way as searchProperties; the key string must match the attribute
                // name above.
                return (AlphabetElementCollection)this["alphabets"];
            }
        }
    }
}
