namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    using System;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Web.Utils;

    /// <summary>
    /// Represents data item contains directory object. It is heavy object used for extended processing.
    /// </summary>
    public class DirectoryGridViewRowDataItem : GridViewRowDataItem
    {
        #region Constants and Fields

        /// <summary>
        /// The directory object.
        /// </summary>
        private DirectoryObjectInfo directoryObject;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:DirectoryGridViewRowDataItem"/> class.
        /// </summary>
        /// <param name="directoryObject">The directory object.</param>
        public DirectoryGridViewRowDataItem(DirectoryObjectInfo directoryObject)
        {
            if (directoryObject == null)
            {
                throw new ArgumentNullException("directoryObject");
            }
            
            // The key is the object's path as a string, and it identifies the row.
            var key = directoryObject.Path.ToString();
            var icon = directoryObject.Icons.Small;
            var name = directoryObject.Name;
            var parentDisplayName = directoryObject.BuildParentDisplayName();
            var type = directoryObject.ObjectType;

            // Init has to run before the loop, because it creates the Values dictionary.
            Init(key, icon, name, parentDisplayName, type);
            foreach (var propertyName in directoryObject.PropertyNames)
            {
                // Add throws on a duplicate name, and the dictionary ignores case, so property
                // names that differ only in case would fail here.
                Values.Add(propertyName, directoryObject.GetPropertyValue<object>(propertyName));
            }

            this.directoryObject = directoryObject;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets DirectoryObject.
        /// </summary>
        public DirectoryObjectInfo DirectoryObject
        {
            get { return this.directoryObject; }
        }

        /// <summary>
        /// Gets AdsPath of parent object.
        /// </summary>
        public AdsPath ParentObjectPath
        {
            // The parent path is built again on each read and is not cached.
            get { return this.directoryObject.BuildParentAdsPath(); }
        }
        #endregion
    }
}
