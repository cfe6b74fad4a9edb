using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// A collection of <see cref="CustomDirectoryObjectGroupElement"/>.
    /// </summary>
    public class CustomDirectoryObjectGroupElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="CustomDirectoryObjectGroupElement"/>.
        /// </summary>
        /// <returns>A new <see cref="CustomDirectoryObjectGroupElement"/>.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            return new CustomDirectoryObjectGroupElement();
        }

        /// <summary>
        /// Gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The <see cref="ConfigurationElement"/> to return the key for.</param>
        /// <returns>
        /// An <see cref="Object"/> that acts as the key for the specified <see cref="ConfigurationElement"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the <paramref name="element"/> is a <b>null</b> reference.
        /// </exception>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // This check gives ArgumentNullException before the element is used as a key.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // The element itself serves as the key, so no single property such as the title
            // identifies a group. Two groups clash only if the elements compare equal as a whole.
            return element;
        }

        /// <summary>
        /// Adds a <see cref="CustomDirectoryObjectGroupElement"/> to the configuration element collection.
        /// </summary>
        /// <param name="item">The <see cref="CustomDirectoryObjectGroupElement"/> to add.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the <paramref name="item"/> is a <b>null</b> reference.
        /// </exception>
        public void Add(CustomDirectoryObjectGroupElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // A null item throws ArgumentNullException here instead of reaching BaseAdd.
            this.BaseAdd(item);
        }

        /// <summary>
        /// Clears the configuration element collection.
        /// </summary>
        public void Clear()
        {
            this.BaseClear();
        }

        /// <summary>
        /// Removes a <see cref="CustomDirectoryObjectGroupElement"/> from the collection.
        /// </summary>
        /// <param name="item">The <see cref="CustomDirectoryObjectGroupElement"/> to remove.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the <paramref name="item"/> is a <b>null</b> reference.
        /// </exception>
        public void Remove(CustomDirectoryObjectGroupElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // The element is passed as its own key, so the match goes by element equality, not by
            // title.
            this.BaseRemove(this.GetElementKey(item));
        }
    }
}
