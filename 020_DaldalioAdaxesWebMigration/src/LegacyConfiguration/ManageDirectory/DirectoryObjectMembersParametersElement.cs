/*
 * Holds the settings for how a directory object's members are picked: an enabled flag, an object
 * type, an LDAP filter and a filter mode. All four live in the System.Configuration property bag,
 * so they load from and save to attributes. Two elements are equal when those four values match,
 * and CopyTo moves the same four values onto another element.
 */
using System;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory
{
    public class DirectoryObjectMembersParametersElement : ConfigurationElement, IEquatable<DirectoryObjectMembersParametersElement>
    {
        /// <summary>
        /// Compares the four settings one by one and returns false at the first one that differs. A
        /// null and an empty LdapFilter count as equal. The filter comparison is ordinal, so
        /// "(cn=a)" and "(CN=a)" differ.
        /// </summary>
        public bool Equals(DirectoryObjectMembersParametersElement other)
        {
            if (other == null)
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
            if (!string.Equals(LdapFilter ?? "", other.LdapFilter ?? "", StringComparison.Ordinal))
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
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Needs the exact same runtime type, so a derived element never equals a base
            // instance, even with the same values.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((DirectoryObjectMembersParametersElement)obj);
        }

        public override int GetHashCode()
        {
            // XORs the base hash with the four values, treating a null filter as empty, the same
            // way Equals does.
            return base.GetHashCode() ^ Enabled.GetHashCode()
                    ^ FilterSelection.GetHashCode() ^ ObjectType.GetHashCode()
                    ^ (LdapFilter ?? "").GetHashCode();
        }

        [ConfigurationProperty("enabled", DefaultValue = false)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        [ConfigurationProperty("objectType", DefaultValue = SearchObjectTypes.None)]
        public SearchObjectTypes ObjectType
        {
            get { return (SearchObjectTypes)this["objectType"]; }
            set { this["objectType"] = value; }
        }

        /// <summary>
        /// An absent attribute reads as the empty default; the comparison code still guards against
        /// null.
        /// </summary>
        [ConfigurationProperty("ldapFilter", DefaultValue = "")]
        public string LdapFilter
        {
            get { return (string)this["ldapFilter"]; }
            set { this["ldapFilter"] = value; }
        }

        [ConfigurationProperty("filterBy", DefaultValue = MemberFilterSelection.Unknown)]
        public MemberFilterSelection FilterSelection
        {
            get { return (MemberFilterSelection)this["filterBy"]; }
            set { this["filterBy"] = value; }
        }

        /// <summary>
        /// Copies only these four values and nothing else from the element; a null target throws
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
}
