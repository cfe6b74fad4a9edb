using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines mailbox policy configuration object builder class. Clients should use one
	/// of the following derived classes, instead:
	/// <list type="table">
	/// <item>
	/// <term><see cref="MobileDevicesMailboxPolicyBuilder" /></term>
	/// <description>Represents Exchange ActiveSync mailbox policy</description>
	/// </item>
	/// <item>
	/// <term><see cref="RetentionPolicyBuilder" /></term>
	/// <description>Represents Messaging Records Management (MRM) policy</description>
	/// </item>
	/// <item>
	/// <term><see cref="SharingPolicyBuilder" /></term>
	/// <description>Represents sharing policy</description>
	/// </item>
	/// </list>
	/// </summary>
	internal class MailboxPolicyBuilder : ExchangeConfigurationObjectBuilder
	{
		private bool isDefaultPolicy;

		/// <summary>
		/// Initializes a new instance of the <see cref="MailboxPolicyBuilder"/> class.
		/// </summary>
		/// <param name="dn">The distinguished name.</param>
		public MailboxPolicyBuilder(DN dn)
			: base(dn)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MailboxPolicyBuilder"/> class.
		/// </summary>
		/// <param name="searchResult">The search result of directory query that provides
		/// the object instance data.</param>
		public MailboxPolicyBuilder(AdmSearchResult searchResult)
			: base(searchResult)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MailboxPolicyBuilder"/> class.
		/// </summary>
		/// <param name="propertySet">The predefined attribute set of object.</param>
		public MailboxPolicyBuilder(ConfigurationObjectPropertySet propertySet)
			: base(propertySet)
		{
		}

		/// <summary>
		/// Builds the object.
		/// </summary>
		/// <param name="parentObject">The parent object.</param>
		public override ExchangeConfigurationObject BuildObject(ExchangeConfigurationObject parentObject)
		{
			// The cast throws when the parent is not an organization, so policies must be built
			// directly under one.
			return BuildObject((ExchangeOrganization)parentObject);
		}

		/// <summary>
		/// If true, the policy is the default policy.
		/// </summary>
		public bool IsDefaultPolicy
		{
			get { return isDefaultPolicy; }
			set { isDefaultPolicy = value; }
		}

		/// <summary>
		/// Creates a new instance of the <see cref="MailboxPolicy"/> class.
		/// </summary>
		/// <param name="exchangeOrganization">The Exchange organization.</param>
		/// <returns>The object instance</returns>
		public virtual MailboxPolicy BuildObject(ExchangeOrganization exchangeOrganization)
		{
			return new MailboxPolicy(this, exchangeOrganization);
		}
	}
}
