/*
 * Collection of search item elements that uses each element object itself as its key, so entries
 * are told apart by reference and not by any attribute.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    public class SearchForItemElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Position is the only way to read entries, because no attribute acts as a key.
        /// </summary>
        public SearchForItemElement this[int index]
            => (SearchForItemElement)this.BaseGet(index);

        public void Add(SearchForItemElement item)
        {
            this.BaseAdd(item);
        }

        public void Clear()
        {
            BaseClear();
        }

        public void Remove(SearchForItemElement item)
        {
            // Only an element that is already a member is removed; otherwise the call does
            // nothing.
            if (this.BaseIndexOf(item) >= 0)
            {
                this.BaseRemove(this.GetElementKey(item));
            }
        }

        protected override ConfigurationElement CreateNewElement()
            => new SearchForItemElement();

        protected override object GetElementKey(ConfigurationElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Returning the element itself makes object identity the key.
            return element;
        }
    }
}
