/*
 * Configures one titled group of home actions. The action tags sit directly inside the group
 * element as its default collection, and the group is enabled unless enabled is set to false.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class HomeActionGroupElement : ConfigurationElement {
		[ConfigurationProperty("title", IsRequired = true)]
		public ResourceStringElement Title {
			get { return (ResourceStringElement)base["title"]; }
			set { this["title"] = value; }
		}

		[ConfigurationProperty("", IsDefaultCollection = true, IsRequired = true)]
		[ConfigurationCollection(typeof(HomeActionElementCollection), CollectionType = ConfigurationElementCollectionType.BasicMap)]
		public HomeActionElementCollection Actions {
			get { return (HomeActionElementCollection)this[""]; }
		}

		[ConfigurationProperty("enabled", DefaultValue = true, IsRequired = false)]
		public bool Enabled {
			get { return (bool)this["enabled"]; }
			set { this["enabled"] = value; }
		}
	}
}
