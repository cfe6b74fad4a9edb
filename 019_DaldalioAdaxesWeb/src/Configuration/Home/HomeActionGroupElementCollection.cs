/*
 * Holds the action groups as a list in which each group is its own key, so Remove looks up the
 * given group object itself. Remove rejects null.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class HomeActionGroupElementCollection : ConfigurationElementCollection {
		protected override ConfigurationElement CreateNewElement() {
			return new HomeActionGroupElement();
		}

		protected override object GetElementKey(ConfigurationElement element) {
			if (element == null) {
				throw new ArgumentNullException("element");
			}

			return element;
		}

		public void Add(HomeActionGroupElement item) {
			base.BaseAdd(item);
		}

		public void Clear() {
			base.BaseClear();
		}

		public void Remove(HomeActionGroupElement item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			base.BaseRemove(this.GetElementKey(item));
		}
	}
}
