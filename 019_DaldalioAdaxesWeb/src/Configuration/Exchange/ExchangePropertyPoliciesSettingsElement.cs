using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
	/// <summary>
	/// Adaxes Exchange policies section
	/// </summary>
	public class ExchangePropertyPoliciesSettingsElement : ConfigurationElement
	{
		/// <summary>
		/// Managed folder policy property enable state
		/// </summary>
		[ConfigurationProperty("managedFolderPolicyEnabled", DefaultValue = true)]
		public bool ManagedFolderPolicyEnabled
		{
			// The key string must match the ConfigurationProperty name exactly; a mismatch makes
			// the indexer throw at read time. The cast is safe because DefaultValue = true means
			// an absent attribute still yields a bool.
			get { return (bool)this["managedFolderPolicyEnabled"]; }
			set { this["managedFolderPolicyEnabled"] = value; }
		}

		/// <summary>
		/// Sharing policy property enable state
		/// </summary>
		[ConfigurationProperty("sharingPolicyEnabled", DefaultValue = true)]
		public bool SharingPolicyEnabled
		{
			// An attribute omitted from the legacy file reads as true, so only an explicit "false"
			// turns sharing policy off.
			get { return (bool)this["sharingPolicyEnabled"]; }
			set { this["sharingPolicyEnabled"] = value; }
		}

		/// <summary>
		/// Role assignment policy property enable state
		/// </summary>
		[ConfigurationProperty("roleAssignmentPolicyEnabled", DefaultValue = true)]
		public bool RoleAssignmentPolicyEnabled
		{
			get { return (bool)this["roleAssignmentPolicyEnabled"]; }
			set { this["roleAssignmentPolicyEnabled"] = value; }
		}

		/// <summary>
		/// Retention policy property enable state
		/// </summary>
		[ConfigurationProperty("retentionPolicyEnabled", DefaultValue = true)]
		public bool RetentionPolicyEnabled
		{
			get { return (bool)this["retentionPolicyEnabled"]; }
			set { this["retentionPolicyEnabled"] = value; }
		}

		/// <summary>
		/// Address book policy property enable state
		/// </summary>
		[ConfigurationProperty("addressBookPolicyEnabled", DefaultValue = true)]
		public bool AddressBookPolicyEnabled
		{
			get { return (bool)this["addressBookPolicyEnabled"]; }
			// Setting true still writes the attribute when the configuration is saved.
			set { this["addressBookPolicyEnabled"] = value; }
		}
	}
}
