/*
 * Describes the home page action panel: ungrouped actions sit under an actions child element and
 * titled groups under a groups child element. The actionsSessionCacheEnabled flag defaults to
 * true, while the two return-to-home-page flags default to false.
 */
#region Using directives

using System.Configuration;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class HomeActionPanelElement : ConfigurationElement {
		/// <summary>
		/// This is the same tag-based collection used inside a group, so the actions element
		/// accepts the same action tags.
		/// </summary>
		[ConfigurationProperty("actions")]
		[ConfigurationCollection(typeof(HomeActionElementCollection), CollectionType = ConfigurationElementCollectionType.BasicMap)]
		public HomeActionElementCollection Actions {
			get { return (HomeActionElementCollection)this["actions"]; }
		}

		[ConfigurationProperty("groups")]
		public HomeActionGroupElementCollection Groups {
			get { return (HomeActionGroupElementCollection)this["groups"]; }
		}

		[ConfigurationProperty("actionsSessionCacheEnabled", DefaultValue = true)]
		public bool ActionsSessionCacheEnabled {
			get { return (bool)this["actionsSessionCacheEnabled"]; }
			set { this["actionsSessionCacheEnabled"] = value; }
		}

		[ConfigurationProperty("returnToHomePageAfterCreateObjectAction", DefaultValue = false)]
		public bool ReturnToHomePageAfterCreateObjectAction {
			get { return (bool)this["returnToHomePageAfterCreateObjectAction"]; }
			set { this["returnToHomePageAfterCreateObjectAction"] = value; }
		}

		[ConfigurationProperty("returnToHomePageAfterCopyObjectAction", DefaultValue = false)]
		public bool ReturnToHomePageAfterCopyObjectAction {
			get { return (bool)this["returnToHomePageAfterCopyObjectAction"]; }
			set { this["returnToHomePageAfterCopyObjectAction"] = value; }
		}
	}
}
