namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Alphabet configuration element collection
    /// </summary>
    public class AlphabetElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Adds configuration element to the collection
        /// </summary>
        /// <param name="element">Element to add.</param>
        public void Add(AlphabetElement element)
        {
            // The element is keyed by its LanguageName through GetElementKey.
            this.BaseAdd(element);
        }

        /// <summary>
        /// Clears the collection
        /// </summary>
        public void Clear()
        {
            this.BaseClear();
        }

        /// <summary>
        /// Get element of the collection by language name
        /// </summary>
        /// <param name="languageName">Language name from <see cref="AlphabetElement.LanguageName"/>.</param>
        /// <returns>found configuration element</returns>
        public AlphabetElement GetAlphabet(string languageName)
        {
            // The key is LanguageName. BaseGet returns null when no alphabet has that name, so
            // callers must handle a missing entry.
            return (AlphabetElement)this.BaseGet(languageName);
        }

        /// <summary>
        /// Removes configuration element from the collection
        /// </summary>
        /// <param name="element">Element to remove.</param>
        public void Remove(AlphabetElement element)
        {
            // Removing an element that is not in the collection does nothing.
            if (this.BaseIndexOf(element) >= 0)
            {
                this.BaseRemove(this.GetElementKey(element));
            }
        }

        #region Overrides 

        /// <summary>
        /// Creates new instance of the <see cref="AlphabetElement"/> to populate the collection.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new AlphabetElement();
        }

        /// <summary>
        /// Gets element key
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // The base collection calls this for every added or loaded element. A null element is
            // rejected here instead of failing on the cast.
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            // Language name is the identity of an alphabet, so two entries for one language
            // collide on the same key.
            return ((AlphabetElement)element).LanguageName;
        }
        #endregion Overrides
    }
}
