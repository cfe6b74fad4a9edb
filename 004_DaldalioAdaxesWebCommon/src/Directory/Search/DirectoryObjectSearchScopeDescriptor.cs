using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	/// <summary>
	/// Represents a base class for directory objects search descriptors.
	/// </summary>
	public abstract class DirectoryObjectSearchScopeDescriptor
	{
		/// <summary>
		/// Stored as given; null is kept as null.
		/// </summary>
		private string ldapFilterTemplate;

		/// <summary>
		/// Gets a descriptor type.
		/// </summary>
		public abstract DirectoryObjectSearchScopeDescriptorType DescriptorType { get; }

		/// <summary>
		/// Gets or sets a LDAP filter template to append
		/// to any other ldap filters.
		/// </summary>
		public string LdapFilterTemplate
		{
			get
			{
				// Stored as given; the setter does no validation.
				return ldapFilterTemplate;
			}
			set
			{
				ldapFilterTemplate = value;
			}
		}
	}
}
