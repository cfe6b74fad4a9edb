using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Represents settings for mouseover popups.
    /// </summary>
    [Serializable]
    public class MouseoverPopupSettings
    {
        private bool enabled;
        private ReadOnlyCollection<MouseoverPopupSettingsForObjectType> settings;

        /// <summary>
        /// A null array becomes an empty collection. The per-type settings are kept even when
        /// popups are globally disabled.
        /// </summary>
        public MouseoverPopupSettings(bool enabled, MouseoverPopupSettingsForObjectType[] settings)
        {
            this.enabled = enabled;
            this.settings = new ReadOnlyCollection<MouseoverPopupSettingsForObjectType>(settings ?? Array.Empty<MouseoverPopupSettingsForObjectType>());
        }

        /// <summary>
        /// Flag indicating whether the mouseover popups are enabled.
        /// </summary>
        public bool Enabled => enabled;

        /// <summary>
        /// Gets a collection of mouseover popup settings for object types.
        /// </summary>    
        public ReadOnlyCollection<MouseoverPopupSettingsForObjectType> Settings => settings;

    }

    /// <summary>
    /// Represents settings of mouseover popup for objects of particular type. 
    /// </summary>
    public class MouseoverPopupSettingsForObjectType
    {
        private bool enabled;
        private string objectType;
        private ReadOnlyCollection<string> displayAttributes;

        /// <summary>
        /// Unlike the sibling collections, a null attribute array is kept as null rather than
        /// turned into an empty collection. Null and empty therefore stay distinguishable for
        /// consumers.
        /// </summary>
        public MouseoverPopupSettingsForObjectType(bool enabled, string objectType, string[] displayAttributes)
        {
            this.enabled = enabled;
            this.objectType = objectType;

            // Keeps null rather than substituting an empty collection, so DisplayAttributes may be
            // null and callers must check for it.
            if (displayAttributes != null)
            {
                this.displayAttributes = new ReadOnlyCollection<string>(displayAttributes);
            }
            else
            {
                this.displayAttributes = null;
            }
        }

        /// <summary>
        /// Flag indicating whether the mouseover popups are enabled.
        /// </summary>
        public bool Enabled => enabled;

        /// <summary>
        /// Gets a object type.
        /// </summary>    
        public string ObjectType => objectType;

        /// <summary>
        /// Gets an collection of attribute names that should be displayed in popup.
        /// </summary>
        public ReadOnlyCollection<string> DisplayAttributes => displayAttributes;
    }
}
