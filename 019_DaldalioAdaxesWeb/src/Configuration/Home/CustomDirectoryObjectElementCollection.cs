using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// A collection of <see cref="CustomDirectoryObjectElement"/>.
    /// </summary>
    public class CustomDirectoryObjectElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="CustomDirectoryObjectElement"/>.
        /// </summary>
        /// <returns>A new <see cref="CustomDirectoryObjectElement"/>.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            // Uses the parameterless constructor; objectDN is filled in when the element is read.
            return new CustomDirectoryObjectElement();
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
            // This check gives ArgumentNullException instead of a NullReferenceException from the
            // cast below.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // Keyed by DN, so two entries with the same DN share one key.
            return ((CustomDirectoryObjectElement)element).ObjectDN;
        }

        /// <summary>
        /// Adds a <see cref="CustomDirectoryObjectElement"/> to the configuration element collection.
        /// </summary>
        /// <param name="item">The <see cref="CustomDirectoryObjectElement"/> to add.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the <paramref name="item"/> is a <b>null</b> reference.
        /// </exception>
        public void Add(CustomDirectoryObjectElement item)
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
        /// Removes a <see cref="CustomDirectoryObjectElement"/> from the collection.
        /// </summary>
        /// <param name="item">The <see cref="CustomDirectoryObjectElement"/> to remove.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the <paramref name="item"/> is a <b>null</b> reference.
        /// </exception>
        public void Remove(CustomDirectoryObjectElement item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Removal goes by DN key, so any entry with the same DN is removed, not only this
            // instance.
            this.BaseRemove(this.GetElementKey(item));
        }
    }
}
