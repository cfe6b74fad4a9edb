/*
 * Defines two configuration elements that hold the filter settings used when listing an object's
 * members and the groups it belongs to. Each stores its values in the configuration property bag,
 * implements value equality over those values, and offers CopyTo to push its values into another
 * instance of the same type. The member variant filters by object type, the member-of variant by
 * group scope and group type. Both also carry an enabled switch, a filter selection and an LDAP
 * filter string.
 */
using System;
using System.Configuration;

using Daldalio.Adaxes.Web.Search;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
	public class DirectoryObjectMembersParametersElement : ConfigurationElement,
		IEquatable<DirectoryObjectMembersParametersElement>
	{
		#region IEquatable<DirectoryObjectMembersParametersElement> Implement
		/// <summary>
		/// Equal when Enabled, FilterSelection, ObjectType and LdapFilter all match.
		/// </summary>
		public bool Equals(DirectoryObjectMembersParametersElement other)
		{
			// Null never equals and the same reference always does; otherwise each setting is
			// compared in turn and the first difference ends the check.
			if (ReferenceEquals(null, other))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			if (Enabled != other.Enabled)
			{
				return false;
			}
			if (FilterSelection != other.FilterSelection)
			{
				return false;
			}
			if (ObjectType != other.ObjectType)
			{
				return false;
			}
			// A null filter and an empty filter count as the same, so null compared with "" is
			// equal.
			if ((LdapFilter ?? "") != (other.LdapFilter ?? ""))
			{
				return false;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// The exact runtime type must match, so an instance of a derived class never equals a
			// base instance, even with identical settings.
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((DirectoryObjectMembersParametersElement)obj);
		}

		public override int GetHashCode()
		{
			// Combines the setting hashes with XOR; the enums are cast to int and a null filter
			// hashes like "".
			var result = base.GetHashCode()
				^ Enabled.GetHashCode()
				^ (int)FilterSelection
				^ (int)ObjectType
				^ (LdapFilter ?? "").GetHashCode();
			return result;
		}

		#endregion

		#region Properties

		[ConfigurationProperty("enabled", DefaultValue = false)]
		public Boolean Enabled
		{
			get
			{
				return (Boolean)base["enabled"];
			}
			set
			{
				base["enabled"] = value;
			}
		}

		/// <summary>
		/// With no objectType attribute in the configuration, this reads as SearchObjectTypes.None.
		/// </summary>
		[ConfigurationProperty("objectType", DefaultValue = SearchObjectTypes.None)]
		public SearchObjectTypes ObjectType
		{
			get
			{
				return (SearchObjectTypes)base["objectType"];
			}
			set
			{
				base["objectType"] = value;
			}
		}

		[ConfigurationProperty("ldapFilter", DefaultValue = "")]
		public String LdapFilter
		{
			get
			{
				return (String)base["ldapFilter"];
			}
			set
			{
				base["ldapFilter"] = value;
			}
		}

		/// <summary>
		/// With no filterBy attribute, this reads as MemberFilterSelection.Unknown, while the
		/// member-of element defaults to None.
		/// </summary>
		[ConfigurationProperty("filterBy", DefaultValue = MemberFilterSelection.Unknown)]
		public MemberFilterSelection FilterSelection
		{
			get
			{
				return (MemberFilterSelection)base["filterBy"];
			}
			set
			{
				base["filterBy"] = value;
			}
		}

		#endregion

		/// <summary>
		/// Copies the four settings one by one through the setters of dst; a null dst throws
		/// ArgumentNullException.
		/// </summary>
		public void CopyTo(DirectoryObjectMembersParametersElement dst)
		{
			if (dst == null)
			{
				throw new ArgumentNullException("dst");
			}
			dst.Enabled = Enabled;
			dst.ObjectType = ObjectType;
			dst.LdapFilter = LdapFilter;
			dst.FilterSelection = FilterSelection;
		}
	}

	/// <summary>
	/// Follows the same pattern as the members element, with GroupScope and GroupType in place of
	/// ObjectType.
	/// </summary>
	public class DirectoryObjectMemberOfParametersElement : ConfigurationElement,
		IEquatable<DirectoryObjectMemberOfParametersElement>
	{
		#region IEquatable<DirectoryObjectMemberOfParametersElement> Implement
		/// <summary>
		/// Equal when Enabled, FilterSelection, GroupScope, GroupType and LdapFilter all match.
		/// </summary>
		public bool Equals(DirectoryObjectMemberOfParametersElement other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			if (Enabled != other.Enabled)
			{
				return false;
			}
			if (FilterSelection != other.FilterSelection)
			{
				return false;
			}
			if (GroupScope != other.GroupScope)
			{
				return false;
			}
			if (GroupType != other.GroupType)
			{
				return false;
			}
			// As in the members element, null and "" compare as the same filter.
			if ((LdapFilter ?? "") != (other.LdapFilter ?? ""))
			{
				return false;
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			if (obj.GetType() != GetType())
			{
				return false;
			}
			return Equals((DirectoryObjectMemberOfParametersElement)obj);
		}

		public override int GetHashCode()
		{
			// Uses the same XOR combination, covering both group enums.
			var result = base.GetHashCode()
				^ Enabled.GetHashCode()
				^ (int)FilterSelection
				^ (int)GroupScope
				^ (int)GroupType
				^ (LdapFilter ?? "").GetHashCode();
			return result;
		}

		#endregion

		#region Properties

		[ConfigurationProperty("enabled", DefaultValue = false)]
		public Boolean Enabled
		{
			get
			{
				return (Boolean)base["enabled"];
			}
			set
			{
				base["enabled"] = value;
			}
		}

		[ConfigurationProperty("groupScope", DefaultValue = SearchGroupScopes.None)]
		public SearchGroupScopes GroupScope
		{
			get
			{
				return (SearchGroupScopes)base["groupScope"];
			}
			set
			{
				base["groupScope"] = value;
			}
		}

		[ConfigurationProperty("groupType", DefaultValue = SearchGroupTypes.None)]
		public SearchGroupTypes GroupType
		{
			get
			{
				return (SearchGroupTypes)base["groupType"];
			}
			set
			{
				base["groupType"] = value;
			}
		}

		[ConfigurationProperty("ldapFilter", DefaultValue = "")]
		public String LdapFilter
		{
			get
			{
				return (String)base["ldapFilter"];
			}
			set
			{
				base["ldapFilter"] = value;
			}
		}

		[ConfigurationProperty("filterBy", DefaultValue = MemberFilterSelection.None)]
		public MemberFilterSelection FilterSelection
		{
			get
			{
				return (MemberFilterSelection)base["filterBy"];
			}
			set
			{
				base["filterBy"] = value;
			}
		}

		#endregion

		/// <summary>
		/// Copies all five settings through the setters of dst; a null dst throws
		/// ArgumentNullException.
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
