using System.Collections;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration
{
	/// <summary>
	/// Defines a configuration object that represents SharingPolicy class.
	/// </summary>
	internal class SharingPolicy : MailboxPolicy
	{
		private readonly bool enabled;
		private readonly ReadOnlyCollection<string> domains;

		/// <summary>
		/// Initializes a new instance of the <see cref="SharingPolicy"/> class.
		/// </summary>
		/// <param name="objectBuilder">An instance of the configuration object builder that
		/// implements object initialization process logic.</param>
		/// <param name="exchangeOrganization">The Exchange organization.</param>
		public SharingPolicy(SharingPolicyBuilder objectBuilder, ExchangeOrganization exchangeOrganization)
			: base(objectBuilder, exchangeOrganization)
		{
			enabled = objectBuilder.Enabled;
			// Wraps the builder's live list, so later changes to the builder list show through
			// this view.
			domains = objectBuilder.Domains.AsReadOnly();
		}

		/// <summary>
		/// Constructs object reference that corresponds to the
		/// configuration object.
		/// </summary>
		/// <returns></returns>
		public override AdmObjectReference BuildObjectReference()
		{
			AdmObjectReference reference = base.BuildObjectReference();

			// The enabled flag is always added; the domain attribute is added only when the list
			// has entries.
			reference.SearchResult.Properties.Add(new AdmSearchResultProperty("msExchSharingPolicyIsEnabled",
				ADSTYPEENUM.ADSTYPE_BOOLEAN, new object[] { enabled }));

			int count = domains.Count;
			if (count != 0)
			{
				object[] domainsArray = new object[count];
				((ICollection)domains).CopyTo(domainsArray, 0);

				reference.SearchResult.Properties.Add(new AdmSearchResultProperty("msExchSharingPolicyDomains",
					ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, domainsArray));
			}

			return reference;
		}

		/// <summary>
		/// Gets a boolean value indicating whether the policy is enabled.
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
		}

		/// <summary>
		/// Gets the list of sharing domains.
		/// </summary>
		public ReadOnlyCollection<string> Domains
		{
			get { return domains; }
		}
	}
}
