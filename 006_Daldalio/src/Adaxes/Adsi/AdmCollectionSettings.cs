using System;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// Encapsulates settings for <see cref="AdmCollectionBase"/> object.
    /// Use the Set accessors to set the desired characteristics of the collection.
    /// </summary>
    public class AdmCollectionSettings
    {
        #region Fields

        /// <summary>
        /// The parent and attribute name are fixed at construction. Every collection built from
        /// this instance addresses the same attribute of the same parent.
        /// </summary>
        private readonly IAdmObject parentObject;
        private readonly string itemPropertyName;

        private string defaultItemObjectClass;
        private bool sorted;
        private bool canManageItems;
        private string holderId;

        #endregion

        /// <summary>
        /// Creates an instance of AdmCollectionSettings.
        /// </summary>
        /// <param name="parentObject">The Adaxes object exposing the collection.</param>
        /// <param name="itemPropertyName">The name of the property in which the collcetion item DNs are stored.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="parentObject"/> or <paramref name="itemPropertyName"/> is null.</exception>
        /// <exception cref="System.ArgumentException">If the specified <paramref name="itemPropertyName"/> is empty.</exception>
        /// <exception cref="Daldalio.Adaxes.Adsi.Utils.UnboundObjectException">If the specified <paramref name="parentObject"/> is unbound.</exception>
        public AdmCollectionSettings(IAdmObject parentObject, string itemPropertyName)
        {
            if (parentObject == null)
            {
                throw new ArgumentNullException("parentObject");
            }

            // The parent must already be bound because collections build searches and paths from
            // its ObjectInfo.Path. The binding is checked before the attribute name is validated.
            if (!parentObject.ObjectInfo.Bound)
            {
                throw new UnboundObjectExceptionBuilder(parentObject.ObjectInfo.Path).CreateException();
            }

            // Throws ArgumentNullException for null and ArgumentException for an empty string.
            ExceptionHelper.ThrowIfNullOrEmpty(itemPropertyName, "itemPropertyName");

            this.parentObject = parentObject;
            this.itemPropertyName = itemPropertyName;
        }

        /// <summary>
        /// Gets the Adaxes object exposing the collection for which the setttings are applied.
        /// </summary>
        /// <value>The parent Adaxes object.</value>
        public IAdmObject ParentObject
        {
            get { return this.parentObject; }
        }

        /// <summary>
        /// Gets the name of the attribute of the parent object, which stores the collection items.
        /// </summary>
        /// <value>The name of the items property.</value>
        public string ItemPropertyName
        {
            get { return this.itemPropertyName; }
        }

        /// <summary>
        /// Gets or sets the object class of the collection items.
        /// </summary>
        /// <value>The default object class.</value>
        public string DefaultItemObjectClass
        {
            get { return this.defaultItemObjectClass; }
            set { this.defaultItemObjectClass = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether whether the collection items are stored sorted by their Distinguished Name.
        /// If the items are not stored sorted and this property is set to true, the collection can behave arbitrarily.
        /// </summary>
        /// <value><c>true</c> if the items are stored sorted by DN; otherwise, <c>false</c>.</value>
        public bool Sorted
        {
            get { return this.sorted; }
            // The sort order is not verified. A true value only selects the sorted collection type
            // in AdmCollectionBase.Create.
            set { this.sorted = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether collection items can be managed (added/replaced) with IAdmCollection.Add and IAdmCollection.Remove methods.
        /// </summary>
        /// <value><c>true</c> if items can be managed; otherwise, <c>false</c>.</value>
        public bool CanManageItems
        {
            get { return this.canManageItems; }
            // When this is false, AdmCollectionBase.Create returns the unmanaged collection type
            // regardless of Sorted.
            set { this.canManageItems = value; }
        }

        /// <summary>
        /// Gets or sets the null or empty holder id.
        /// Holder id is used to set the objects lifetime when the collection contains wrapped COM (ADSI) objects.
        /// </summary>
        /// <value>The holder id.</value>
        public string HolderId
        {
            get { return this.holderId; }
            // The same settings instance, and therefore the same holder id, must be shared by
            // every wrapper of one attribute. A copy could carry a different holder id.
            set { this.holderId = value; }
        }
    }
}
