/*
 * Collects the settings of a sharing policy (whether it is enabled, and its domain list) from a
 * directory search result, a PowerShell property set or a bare DN, then passes itself to
 * SharingPolicy when BuildObject is called with the organization. Values the source does not
 * supply keep their defaults, which are false and an empty list.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Configuration {
	using System.Collections.Generic;

	using Search;

	using Interop.Adsi.Cache;

	using Ldap;

	using PowerShellApi.Commands;

	internal class SharingPolicyBuilder : MailboxPolicyBuilder  {
		private bool enabled;
		private readonly List<string> domains = new List<string>();

		public SharingPolicyBuilder( DN dn) : base( dn) {
		}

		public SharingPolicyBuilder( AdmSearchResult searchResult) : base( searchResult) {
			// The attribute is read only when present, so a search result without it leaves the
			// policy disabled.
			if( searchResult.Properties.Contains( "msExchSharingPolicyIsEnabled")) {
				enabled = ( bool) searchResult.Properties[ "msExchSharingPolicyIsEnabled"].Value;
			}

			if( searchResult.Properties.Contains( "msExchSharingPolicyDomains")) {
				foreach( string domain in searchResult.Properties[ "msExchSharingPolicyDomains"].Values) {
					domains.Add( domain);
				}
			}
		}

		public SharingPolicyBuilder( SharingPolicyPropertySet propertySet) : base( propertySet) {
			// The nullable values mean "not given", so only supplied values override what the base
			// constructor set.
			if( propertySet.Default.HasValue) {
				IsDefaultPolicy = propertySet.Default.Value;
			}

			if( propertySet.Enabled.HasValue) {
				enabled = propertySet.Enabled.Value;
			}

			if( propertySet.Domains != null) {
				domains.AddRange( propertySet.Domains);
			}
		}

		public override MailboxPolicy BuildObject( ExchangeOrganization exchangeOrganization) {
			return new SharingPolicy( this, exchangeOrganization);
		}

		#region properties
		public bool Enabled {
			get {
				return enabled;
			}

			set {
				enabled = value;
			}
		}

		/// <summary>
		/// Returns the builder's own list rather than a copy, so callers add domains to it
		/// directly.
		/// </summary>
		public List<string> Domains {
			get {
				return domains;
			}
		}
		#endregion
	}
}
