/*
 * Wraps a list of custom command operation configurations together with a default enabled flag.
 * Items are exposed read-only.
 */
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations
{
	[Serializable]
    public class CustomCommandsSettings
    {
        private ReadOnlyCollection<CustomCommandOperationConfiguration> items;
        private bool defaultEnabledState;

		public CustomCommandsSettings(
            CustomCommandOperationConfiguration[] items,
            bool defaultEnabledState)
        {
            // A null array becomes an empty one, so Items is never null. ReadOnlyCollection wraps
            // the array instead of copying it, so later writes to the caller's array remain
            // visible.
            this.items = new ReadOnlyCollection<CustomCommandOperationConfiguration>(
                items ?? new CustomCommandOperationConfiguration[0]);
            this.defaultEnabledState = defaultEnabledState;
        }

        public ReadOnlyCollection<CustomCommandOperationConfiguration> Items { get { return this.items; } }

        public bool DefaultEnabledState { get { return this.defaultEnabledState; } }
    }
}
