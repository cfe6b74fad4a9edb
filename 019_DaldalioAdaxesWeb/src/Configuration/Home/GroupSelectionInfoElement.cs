/*
 * Holds the attributes of a groupSelection element that describe how a group is chosen: a required
 * selection type, an optional fixed group DN, a search base container, scope and type filters, an
 * LDAP filter, and flags for picking several groups and for starting the search at once.
 */
#region Using directives

using System.Configuration;
using Daldalio.Adaxes.Web.Search;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class GroupSelectionInfoElement : ConfigurationElement {
		/// <summary>
		/// This attribute is required, so a groupSelection element without it fails to load; its
		/// text is converted to a GroupSelectionType value.
		/// </summary>
		[ConfigurationProperty("selectionType", IsRequired = true)]
		public GroupSelectionType SelectionType {
			get { return (GroupSelectionType)this["selectionType"]; }
			set { this["selectionType"] = value; }
		}

		[ConfigurationProperty("forcedSelectedGroupDN")]
		public string ForcedSelectedGroupDN {
			get { return (string)this["forcedSelectedGroupDN"]; }
			set { this["forcedSelectedGroupDN"] = value; }
		}

		[ConfigurationProperty("allowMultipleSelection", DefaultValue = false)]
		public bool AllowMultipleSelection {
			get { return (bool)this["allowMultipleSelection"]; }
			set { this["allowMultipleSelection"] = value; }
		}
        
		[ConfigurationProperty("baseContainerDN")]
		public string BaseContainerDN {
			get { return (string)this["baseContainerDN"]; }
			set { this["baseContainerDN"] = value; }
		}

		/// <summary>
		/// The value None applies when the attribute is absent, and the same holds for groupType
		/// below.
		/// </summary>
		[ConfigurationProperty("groupScope", DefaultValue = SearchGroupScopes.None)]
		public SearchGroupScopes GroupScope {
			get { return (SearchGroupScopes)this["groupScope"]; }
			set { this["groupScope"] = value; }
		}

		[ConfigurationProperty("groupType", DefaultValue = SearchGroupTypes.None)]
		public SearchGroupTypes GroupType {
			get { return (SearchGroupTypes)this["groupType"]; }
			set { this["groupType"] = value; }
		}

		[ConfigurationProperty("ldapFilter")]
		public string LdapFilter {
			get { return (string)this["ldapFilter"]; }
			set { this["ldapFilter"] = value; }
		}

		/// <summary>
		/// This flag defaults to true, unlike allowMultipleSelection, which defaults to false.
		/// </summary>
		[ConfigurationProperty("autoStartSearch", DefaultValue = true)]
		public bool AutoStartSearch {
			get { return (bool)this["autoStartSearch"]; }
			set { this["autoStartSearch"] = value; }
		}
	}
}
