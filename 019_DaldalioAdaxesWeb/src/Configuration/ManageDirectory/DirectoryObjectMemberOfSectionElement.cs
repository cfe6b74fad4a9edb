using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Search;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	/// <summary>
	/// Provides the configuration schema for MemberOf section.
	/// </summary>
	public class DirectoryObjectMemberOfSectionElement : DirectoryObjectSectionElement
	{
		/// <summary>
		/// Gets the section element tag name.
		/// </summary>
		public override string ElementName
		{
			// Tag under which this section is written, which keeps it apart from other section
			// kinds in the same list.
			get { return "memberOfSection"; }
		}


		#region configuration properties
		/// <summary>
		/// Gets or sets whether the control can be edited by current user.
		/// </summary>
		[ConfigurationProperty("allowEditing", DefaultValue = true)]
		public bool AllowEditing
		{
			get { return (bool)this["allowEditing"]; }
			set { this["allowEditing"] = value; }
		}

		/// <summary>
		/// Gets or sets the group scope for search.
		/// </summary>
		[ConfigurationProperty("groupScope", DefaultValue = SearchGroupScopes.None)]
		public SearchGroupScopes GroupScope
		{
			get { return (SearchGroupScopes)this["groupScope"]; }
			set { this["groupScope"] = value; }
		}

		/// <summary>
		/// Gets or sets the group type for search.
		/// </summary>
		[ConfigurationProperty("groupType", DefaultValue = SearchGroupTypes.None)]
		public SearchGroupTypes GroupType
		{
			get { return (SearchGroupTypes)this["groupType"]; }
			set { this["groupType"] = value; }
		}

		/// <summary>
		/// Gets or sets the ldap query for search.
		/// </summary>
		[ConfigurationProperty("ldapFilter", DefaultValue = "")]
		public string LdapFilter
		{
			get { return (string)this["ldapFilter"]; }
			set { this["ldapFilter"] = value; }
		}


		/// <summary>
		/// Gets or sets whether the control can filter users by filter or ldap query.
		/// </summary>
		[ConfigurationProperty("filterBy", DefaultValue=MemberFilterSelection.Unknown)]
		public MemberFilterSelection FilterSelection
		{
			get { return (MemberFilterSelection)this["filterBy"]; }
			set { this["filterBy"] = value; }
		}
		#endregion

		/// <summary>
		/// Implements the copy-to operation for this instance.
		/// </summary>
		public void CopyTo(DirectoryObjectMemberOfSectionElement dst)
		{
			if (dst == null)
				throw new ArgumentNullException("dst");

			dst.AllowEditing	= this.AllowEditing;
			dst.GroupScope		= this.GroupScope;
			dst.GroupType		= this.GroupType;
			dst.LdapFilter		= this.LdapFilter;
			dst.FilterSelection = this.FilterSelection;
		}
	}
}
