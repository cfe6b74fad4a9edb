/*
 * Combines a global enabled flag with the mouseover popup settings for each object type, exposed
 * through a read-only collection.
 */
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
    public class MouseoverPopupSettings
    {
        private bool enabled;
        private ReadOnlyCollection<MouseoverPopupSettingsForObjectType> settings;

        public MouseoverPopupSettings(
            bool enabled,
            MouseoverPopupSettingsForObjectType[] settings)
        {
            this.enabled = enabled;
            // A null array becomes an empty collection, so Settings is never null. The array is
            // wrapped rather than copied, so later changes the caller makes to it show through.
            this.settings = new ReadOnlyCollection<MouseoverPopupSettingsForObjectType>(settings ?? new MouseoverPopupSettingsForObjectType[0]);
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public ReadOnlyCollection<MouseoverPopupSettingsForObjectType> Settings
        {
            get { return settings; }
        }
    }
}
