using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// This collection is specialized to store properties loaded into
    /// an instance of the <see cref="AdmSearchResult"/> class.
    /// The <see cref="AdmSearchResultPropertyCollection"/> is derived from
    /// <see cref="KeyedCollection&lt;TKey, TItem&gt;"/> and provides access to
    /// the properties by their names (case-insensitive) as well as by index.
    /// </summary>
    [Serializable]
    public class AdmSearchResultPropertyCollection
        : KeyedCollection<string, AdmSearchResultProperty>, ISerializable
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AdmSearchResultPropertyCollection"/> class.
        /// </summary>
        public AdmSearchResultPropertyCollection() :
            base(StringComparer.OrdinalIgnoreCase)
        {
        }

        #region Serialization

        /// <summary>
        /// Items are serialized as one array under this key; the constructor and GetObjectData must
        /// use the same name.
        /// </summary>
        private const string sNameItems = "items";

        /// <summary>
        /// Initializes a new instance of the <see cref="AdmSearchResultPropertyCollection"/> class with serialized data.
        /// </summary>
        /// <param name="info">The object that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        protected AdmSearchResultPropertyCollection(SerializationInfo info, StreamingContext context)
            : this()
        {
            // The base constructor is chained first so the case-insensitive comparer is in place
            // before items are added.
            if (null == info) {
                throw new ArgumentNullException("info");
            }

            AdmSearchResultProperty[] admSearchResultProperties =
                (AdmSearchResultProperty[])info.GetValue(AdmSearchResultPropertyCollection.sNameItems, typeof(AdmSearchResultProperty[]));

            // Items are added back in their stored order, which keeps the index positions;
            // duplicate names make Add throw.
            for (int i = 0; i < admSearchResultProperties.Length; i++) {
                this.Add(admSearchResultProperties[i]);
            }
        }

        /// <summary>
        /// Implements the <see cref="T:System.Runtime.Serialization.ISerializable"/> interface and returns the data needed to serialize the <see cref="AdmSearchResultPropertyCollection"/> instance.
        /// </summary>
        /// <param name="info">A <see cref="T:System.Runtime.Serialization.SerializationInfo"/> object that contains the information required to serialize the <see cref="AdmSearchResultPropertyCollection"/> instance.</param>
        /// <param name="context">A <see cref="T:System.Runtime.Serialization.StreamingContext"/> object that contains the source and destination of the serialized stream associated with the <see cref="AdmSearchResultPropertyCollection"/> instance.</param>
        /// <exception cref="T:System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (null == info) {
                throw new ArgumentNullException("info");
            }

            // Items are copied into a plain array so the keyed collection's lookup dictionary is
            // not serialized.
            AdmSearchResultProperty[] items = new AdmSearchResultProperty[this.Count];
            CopyTo(items, 0);

            info.AddValue(AdmSearchResultPropertyCollection.sNameItems, items);
        }
        #endregion
        #endregion

        #region Property access by name
        /// <summary>
        /// Extracts the key (the property name) from the specified item.
        /// </summary>
        protected override string GetKeyForItem(AdmSearchResultProperty item)
        {
            // The key is the property name, compared without regard to case; renaming a property
            // after it has been added does not update its key.
            if (item == null) {
                throw new System.ArgumentNullException("item");
            }

            return item.Name;
        }
        #endregion
    }
}
