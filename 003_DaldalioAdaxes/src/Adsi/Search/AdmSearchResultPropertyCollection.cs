using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Daldalio.Adaxes.Adsi.Search
{
    /// <summary>
    /// Collection of properties in single directory search result.
    /// </summary>
	[Serializable]
    public class AdmSearchResultPropertyCollection : KeyedCollection<string, AdmSearchResultProperty>, 
        ISerializable
    {
        const string sNameItems = "items";




        /// <summary>
        /// Constructor.
        /// </summary>
        public AdmSearchResultPropertyCollection()
                : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Initializes a new instance of the AdmSearchResultPropertyCollection class.
        /// </summary>
        /// <param name="info">SerializationInfo.</param>
        /// <param name="context">StreamingContext.</param>
        protected AdmSearchResultPropertyCollection(SerializationInfo info, StreamingContext context)
            : this()
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // Items are stored as a plain array and re-added one by one, which rebuilds the
            // case-insensitive key lookup on load.
            AdmSearchResultProperty[] items = (AdmSearchResultProperty[])info.GetValue(sNameItems, typeof(AdmSearchResultProperty[]));
            for (int i = 0; i < items.Length; i++)
                this.Add(items[i]);
        }




        /// <summary>
        /// Called by base class KeyedCollection&lt;string, AdmSearchResultProperty&gt; to retrieve the keys from the objects.
        /// </summary>
        /// <param name="item">The object to extract the key from.</param>
        protected override string GetKeyForItem(AdmSearchResultProperty item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            // The property's Name is the key. A null or duplicate Name makes Add fail.
            return item.Name;
        }




        #region ISerializable Members

        /// <summary>
        /// Implements <see cref="ISerializable"/> interface.
        /// </summary>
        /// <param name="info">SerializationInfo.</param>
        /// <param name="context">StreamingContext.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            // The items are written as an array so that no comparer or dictionary state is
            // serialized.
            AdmSearchResultProperty[] items = new AdmSearchResultProperty[this.Count];
            this.CopyTo(items, 0);
            info.AddValue(sNameItems, items);
        }

        #endregion
    }
}
