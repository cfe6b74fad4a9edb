/*
 * Holds one object type's mouseover popup state: whether it is enabled, the object type string,
 * and a read-only view of the attributes to display.
 */
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class MouseoverPopupSettingsForObjectType
    {
        private bool enabled;
        private string objectType;
        private ReadOnlyCollection<string> displayAttributes;

        public MouseoverPopupSettingsForObjectType(
            bool enabled,
            string objectType,
            string[] displayAttributes)
        {
            this.enabled = enabled;
            this.objectType = objectType;

            // Unlike MouseoverPopupSettings, a null array stays null here, so DisplayAttributes
            // may be null, while an empty array gives an empty collection.
            if (displayAttributes != null)
            {
                this.displayAttributes = new ReadOnlyCollection<string>(displayAttributes);
            }
            else
            {
                this.displayAttributes = null;
            }
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public string ObjectType
        {
            get { return objectType; }
        }

        public ReadOnlyCollection<string> DisplayAttributes
        {
            get { return displayAttributes; }
        }
    }
}
