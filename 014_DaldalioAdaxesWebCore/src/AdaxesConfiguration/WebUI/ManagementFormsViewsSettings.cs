using System;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Encapsulates webworkspace  settings for form views.
    /// </summary>
    [Serializable]
    public class ManagementFormsViewsSettings
    {
        private ReadOnlyCollection<ObjectTypeConfiguration> objectTypes;

        /// <summary>
        /// A null array becomes an empty collection, so MakeReadOnly and enumeration never fail on
        /// null input.
        /// </summary>
        public ManagementFormsViewsSettings(ObjectTypeConfiguration[] objectTypes)
        {
            this.objectTypes = new ReadOnlyCollection<ObjectTypeConfiguration>(objectTypes ?? Array.Empty<ObjectTypeConfiguration>());
        }

        /// <summary>
        /// Gets an read-only collection that contains settings for different object types.
        /// </summary>
        public ReadOnlyCollection<ObjectTypeConfiguration> ObjectTypes => objectTypes;

        /// <summary>
        /// Makes this instance read only. It forces children of this instances to make their properties readonly as well. 
        /// </summary>
        public void MakeReadOnly()
        {
            // Locks each child object type. A null element in the array would throw
            // NullReferenceException here.
            foreach (var objectType in objectTypes)
            {
                objectType.MakeReadOnly();
            }
        }
    }
}
