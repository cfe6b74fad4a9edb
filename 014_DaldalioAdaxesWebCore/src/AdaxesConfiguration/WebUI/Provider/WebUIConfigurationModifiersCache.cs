/*
 * Records when modifier state was last checked, together with each modifier's state snapshot keyed
 * by modifier Id. The provider passes these snapshots back to the modifiers' change trackers on
 * its next check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	public class WebUIConfigurationModifiersCache
	{
		private readonly DateTime checkTime;
		private readonly ReadOnlyDictionary<string, object> items;

		public WebUIConfigurationModifiersCache(
			DateTime checkTime,
			IDictionary<string, object> items)
		{
			if (items == null) throw new ArgumentNullException("items");

			this.checkTime = checkTime;
			// ReadOnlyDictionary wraps the given dictionary rather than copying it; the provider
			// builds a fresh dictionary for each instance.
			this.items = new ReadOnlyDictionary<string, object>(items);
		}

		public DateTime CheckTime { get { return this.checkTime; } }

		public ReadOnlyDictionary<string, object> Items { get { return this.items; } }
	}
}
