/*
 * Holds one snapshot of modifier change tracking: the time it was taken and each modifier's
 * tracker state keyed by modifier Id. The provider compares against it on the next check after the
 * period has elapsed.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class WebUIConfigurationModifiersCache
    {
        private DateTime checkTime;
        private ReadOnlyDictionary<string, object> items;

        public WebUIConfigurationModifiersCache(DateTime checkTime, IDictionary<string, object> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            this.checkTime = checkTime;
            // ReadOnlyDictionary wraps the given dictionary instead of copying it, so later
            // changes to that dictionary show through Items.
            this.items = new ReadOnlyDictionary<string, object>(items);
        }

        public DateTime CheckTime
        {
            get
            {
                return this.checkTime;
            }
        }

        public ReadOnlyDictionary<string, object> Items
        {
            get
            {
                return this.items;
            }
        }
    }
}
