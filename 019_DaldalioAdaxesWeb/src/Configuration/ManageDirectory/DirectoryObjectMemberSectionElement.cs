using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Search;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	/// <summary>
	/// Provides the configuration schema for Members section.
	/// </summary>
	public class DirectoryObjectMemberSectionElement : DirectoryObjectSectionElement
	{
		/// <summary>
		/// Gets the section element tag name.
		/// </summary>
		public override string ElementName
		{
			// Tag under which this section is written. Changing it makes sections saved earlier
			// unreadable as this type.
			get { return "membersSection"; }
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
		/// Gets or sets the type objects for search.
		/// </summary>
		[ConfigurationProperty("objectType", DefaultValue = SearchObjectTypes.None)]
		public SearchObjectTypes ObjectType
		{
			get { return (SearchObjectTypes)this["objectType"]; }
			set { this["objectType"] = value; }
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
		[ConfigurationProperty("filterBy", DefaultValue = MemberFilterSelection.Unknown)]
		public MemberFilterSelection FilterSelection
		{
			get { return (MemberFilterSelection)this["filterBy"]; }
			set { this["filterBy"] = value; }
		}
		#endregion


		/// <summary>
		/// Implements the copy-to operation for this instance.
		/// </summary>
		public void CopyTo(DirectoryObjectMemberSectionElement dst)
		{
			if (dst == null)
				throw new ArgumentNullException("dst");

			dst.AllowEditing	= this.AllowEditing;
			dst.FilterSelection = this.FilterSelection;
			dst.LdapFilter		= this.LdapFilter;
			dst.ObjectType		= this.ObjectType;
		}
	}
}
