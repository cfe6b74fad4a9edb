using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory
{
	/// <summary>
	/// Represents element MemberOfParameters of Daldalio.Adaxes.Web.ObjectControlDesigner.config.
	/// </summary>
	public class DirectoryObjectMemberOfParametersElement : ConfigurationElement, IEquatable<DirectoryObjectMemberOfParametersElement>
	{
		/// <summary>
		/// Compares all five configured values. A property added to this element must also be added
		/// here, in GetHashCode and in CopyTo, or comparisons and copies will miss it.
		/// </summary>
		public bool Equals(DirectoryObjectMemberOfParametersElement other)
		{
			if (other == null)
			{
				return false;
			}

			if (this == other)
			{
				return true;
			}

			if (this.Enabled != other.Enabled)
			{
				return false;
			}

			if (this.FilterSelection != other.FilterSelection)
			{
				return false;
			}

			if (this.GroupScope != other.GroupScope)
			{
				return false;
			}

			if (this.GroupType != other.GroupType)
			{
				return false;
			}

			if (this.LdapFilter != other.LdapFilter)
			{
				return false;
			}

			return true;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (this == obj)
			{
				return true;
			}

			// The exact runtime type is required, so an instance of a derived type never equals an
			// instance of this one.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}

			return Equals((DirectoryObjectMemberOfParametersElement)obj);
		}

		public override int GetHashCode()
		{
			// A null filter is hashed as an empty string, so a missing filter does not stop
			// hashing.
			return base.GetHashCode()
				^ Enabled.GetHashCode()
				^ FilterSelection.GetHashCode()
				^ GroupScope.GetHashCode()
				^ GroupType.GetHashCode()
				^ (LdapFilter ?? "").GetHashCode();
		}

		#region ConfigurationProperty

		/// <summary>
		/// Gets or sets value defines whether the user member of section is shown in UI.
		/// </summary>
		[ConfigurationProperty("enabled", DefaultValue = false)]
		public bool Enabled
		{
			get
			{
				return (bool)this["enabled"];
			}
			set
			{
				this["enabled"] = value;
			}
		}

		/// <summary>
		/// Specifies the value of constraint already applied to the group scope.
		/// </summary>
		[ConfigurationProperty("groupScope", DefaultValue = SearchGroupScopes.None)]
		public SearchGroupScopes GroupScope
		{
			get
			{
				return (SearchGroupScopes)this["groupScope"];
			}
			set
			{
				this["groupScope"] = value;
			}
		}

		/// <summary>
		/// Specifies the value of constraint already applied to the search of groups.
		/// </summary>
		[ConfigurationProperty("groupType", DefaultValue = SearchGroupTypes.None)]
		public SearchGroupTypes GroupType
		{
			get
			{
				return (SearchGroupTypes)this["groupType"];
			}
			set
			{
				this["groupType"] = value;
			}
		}

		/// <summary>
		/// Specifies the value of field LDAP filter to search group.
		/// </summary>
		[ConfigurationProperty("ldapFilter", DefaultValue = "")]
		public string LdapFilter
		{
			get
			{
				return (string)this["ldapFilter"];
			}
			set
			{
				this["ldapFilter"] = value;
			}
		}
		#endregion

		#region ConfigurationProperty

		/// <summary>
		/// Specifies the value of selection of search type.
		/// </summary>
		[ConfigurationProperty("filterBy", DefaultValue = MemberFilterSelection.None)]
		public MemberFilterSelection FilterSelection
		{
			get
			{
				return (MemberFilterSelection)this["filterBy"];
			}
			set
			{
				this["filterBy"] = value;
			}
		}
		#endregion

		/// <summary>
		/// Copies the five values into an existing element. Throws when dst is null.
		/// </summary>
		public void CopyTo(DirectoryObjectMemberOfParametersElement dst)
		{
			if (dst == null)
			{
				throw new ArgumentNullException("dst");
			}

			dst.Enabled = Enabled;
			dst.GroupScope = GroupScope;
			dst.GroupType = GroupType;
			dst.LdapFilter = LdapFilter;
			dst.FilterSelection = FilterSelection;
		}
	}
}
