namespace Daldalio.Adaxes.Web.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Represents a strongly-typed configuration element collection.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TElement"></typeparam>
    public abstract class ConfigurationElementCollection<TKey, TElement> :
        ConfigurationElementCollection
        where TElement : ConfigurationElement, new()
    {
        /// <summary>
        /// Gets the name used to identify this collection of elements in the configuration file.
        /// </summary>
        /// <remarks>
        /// The name of an element that contains this collection. For example, for a collection
        /// element &lt;clear /&gt;, the value of the ElementName property is "add". The default
        /// is an empty string ("").
        /// </remarks>
        protected override abstract string ElementName { get; }

        /// <summary>
        /// Gets configuration collection element key.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected abstract TKey GetElementKey(TElement element);

        /// <summary>
        /// Gets the type of the <see cref="System.Configuration.ConfigurationElementCollection"/>.
        /// </summary>
        /// <remarks>
        /// The default is <see langword="ConfigurationElementCollectionType.AddRemoveClearMap"/>,
        /// which indicates that this collection has &lt;add&gt;, &lt;remove&gt;, and &lt;clear&gt;
        /// elements plus &lt;element&gt; elements that can be used for inheritance cancellation.
        /// </remarks>
        public override ConfigurationElementCollectionType CollectionType
        {
            // Overrides the default described above. With BasicMap, entries appear as child tags
            // named ElementName, and add, remove and clear directives are not used, which is why
            // ElementName is abstract.
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        /// <summary>
        /// Gets an element at the specified index location in the collection.
        /// </summary>
        /// <param name="index">The index location of the <see cref="System.Configuration.ConfigurationElement"/> object to return.</param>
        /// <returns>The <see cref="System.Configuration.ConfigurationElement"/> object stored at the specified index location.</returns>
        /// <exception cref="System.InvalidOperationException">
        /// The index passed in was outside the bounds of the collection. -or- 
        /// The <see cref="System.Configuration.ConfigurationElement"/> at the specified index was null.
        /// </exception>
        /// <exception cref="System.Configuration.ConfigurationErrorsException">
        /// There was a duplicate of an element defined in the collection. -or- 
        /// Elements of different types for the same collection exist.
        /// </exception>
        public TElement this[int index]
        {
            // Elements come only from CreateNewElement or Add, so each one is a TElement and the
            // cast holds.
            get { return (TElement)this.BaseGet(index); }
        }

        /// <summary>
        /// Creates a new configuration element.
        /// </summary>
        /// <returns>A new <see cref="System.Configuration.ConfigurationElement"/>.</returns>
        protected override ConfigurationElement CreateNewElement()
        {
            // The new() constraint lets the base create a fresh element for every entry it reads.
            return new TElement();
        }

        /// <summary>
        /// Gets an element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The <see cref="System.Configuration.ConfigurationElement"/> to return the key for.</param>
        /// <returns>An <see cref="System.Object"/> that acts as the key for the specified <see cref="System.Configuration.ConfigurationElement"/>.</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // Bridges the object-keyed base method to the typed key. Passing an element of another
            // type throws InvalidCastException.
            return this.GetElementKey((TElement)element);
        }

        /// <summary>
        /// Adds a configuration element to the configuration element collection.
        /// </summary>
        /// <param name="element">The configuration element to add.</param>
        public void Add(TElement element)
        {
            // The key is taken from the derived GetElementKey(TElement).
            this.BaseAdd(element);
        }

        /// <summary>
        /// Removes all configuration element objects from the collection.
        /// </summary>
        public void Clear()
        {
            this.BaseClear();
        }

        /// <summary>
        /// Removes a configuration element from the collection.
        /// </summary>
        /// <param name="element">The configuration element to remove.</param>
        public void Remove(TElement element)
        {
            // Removing an element that is not in the collection does nothing.
            if (this.BaseIndexOf(element) >= 0)
            {
                this.BaseRemove(this.GetElementKey(element));
            }
        }
    }
}
