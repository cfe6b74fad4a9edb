/*
 * Configuration element holding the parameters of a manage-group-membership home action: an
 * editing switch, an object type, an LDAP filter and a filter selection. Each property reads and
 * writes the element's attribute bag by name and falls back to its declared default when the
 * attribute is absent.
 */
#region Using directives

using System.Configuration;
using Daldalio.Adaxes.Web.Search;

using Daldalio.Adaxes.Web.Configuration.ManageDirectory;

#endregion

namespace Daldalio.Adaxes.Web.Configuration.Home {
	public class ManageGroupMembershipHomeActionParametersElement : ConfigurationElement {
		[ConfigurationProperty("allowEditing", DefaultValue = true)]
		public bool AllowEditing {
			get { return (bool)this["allowEditing"]; }
			set { this["allowEditing"] = value; }
		}

		[ConfigurationProperty("objectType", DefaultValue = SearchObjectTypes.None)]
		public SearchObjectTypes ObjectType {
			get { return (SearchObjectTypes)this["objectType"]; }
			set { this["objectType"] = value; }
		}

		[ConfigurationProperty("ldapFilter", DefaultValue = "")]
		public string LdapFilter {
			get { return (string)this["ldapFilter"]; }
			set { this["ldapFilter"] = value; }
		}

		/// <summary>
		/// The XML attribute is filterBy even though the property is named FilterSelection, so
		/// configuration files must use filterBy.
		/// </summary>
		[ConfigurationProperty("filterBy", DefaultValue = MemberFilterSelection.Unknown)]
		public MemberFilterSelection FilterSelection {
			get { return (MemberFilterSelection)this["filterBy"]; }
			set { this["filterBy"] = value; }
		}
	}
}
