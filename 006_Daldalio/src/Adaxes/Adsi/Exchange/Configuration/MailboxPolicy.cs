using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a mailbox policy configuration object. Clients should use one
	/// of the following derived classes, instead:
	/// <list type="table">
	/// <item>
	/// <term><see cref="MobileDevicesMailboxPolicy" /></term>
	/// <description>Represents Exchange ActiveSync mailbox policy</description>
	/// </item>
	/// <item>
	/// <term><see cref="RetentionPolicy" /></term>
	/// <description>Represents Messaging Records Management (MRM) policy</description>
	/// </item>
	/// <item>
	/// <term><see cref="SharingPolicy" /></term>
	/// <description>Represents sharing policy</description>
	/// </item>
	/// </list>
	/// </summary>
	internal class MailboxPolicy : ExchangeConfigurationObject
	{
		/// <summary>
		/// The default flag is published under a generic custom attribute name, so derived policies
		/// must not reuse "adm-CustomAttributeBoolean1".
		/// </summary>
		public const string DefaultPolicyPropertyName = "adm-CustomAttributeBoolean1";

		private readonly bool isDefaultPolicy;
		private readonly ExchangeOrganization exchangeOrganization;

		/// <summary>
		/// Initializes a new instance of the <see cref="MailboxPolicy"/> class.
		/// </summary>
		/// <param name="objectBuilder">An instance of the configuration object builder that
		/// implements object initialization process logic.</param>
		/// <param name="exchangeOrganization">The Exchange organization.</param>
		public MailboxPolicy(MailboxPolicyBuilder objectBuilder, ExchangeOrganization exchangeOrganization)
			: base(objectBuilder)
		{
			// The flag is copied once; changing the builder afterwards does not affect this
			// object.
			isDefaultPolicy = objectBuilder.IsDefaultPolicy;
			this.exchangeOrganization = exchangeOrganization;
		}

		/// <summary>
		/// Gets the Exchange organization the configuration object belongs to.
		/// </summary>
		/// <value>The organization.</value>
		public override ExchangeOrganization Organization
		{
			get { return exchangeOrganization; }
		}

		/// <summary>
		/// Constructs object reference that corresponds to the
		/// configuration object.
		/// </summary>
		/// <returns></returns>
		public override AdmObjectReference BuildObjectReference()
		{
			AdmObjectReference reference = base.BuildObjectReference();

			// The flag is always added, including false, so consumers can tell "not default" from
			// "unknown".
			reference.SearchResult.Properties.Add(new AdmSearchResultProperty(
				DefaultPolicyPropertyName, ADSTYPEENUM.ADSTYPE_BOOLEAN, new object[] { isDefaultPolicy }));

			return reference;
		}

		/// <summary>
		/// If <c>true</c>, this is a default policy; othewise, <c>false</c>.
		/// </summary>
		/// <value>A boolean value indicating whether this is a default policy.</value>
		public bool IsDefaultPolicy
		{
			get { return isDefaultPolicy; }
		}
	}
}
