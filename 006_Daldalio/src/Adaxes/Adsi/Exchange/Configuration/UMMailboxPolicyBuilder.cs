/*
 * Collects a unified messaging mailbox policy's dial plan name and minimum PIN length from a
 * search result or a PowerShell property set, then builds a UMMailboxPolicy from them. The dial
 * plan is kept as a name, which UMMailboxPolicy later resolves against the organization's dial
 * plans.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Configuration {
	using Ldap;

	using Search;

	using PowerShellApi.Commands;

	internal class UMMailboxPolicyBuilder : MailboxPolicyBuilder  {
		private string dialPlanName;
		private int? minPinLength;
		
		public UMMailboxPolicyBuilder( DN dn) : base( dn) {
		}

		public UMMailboxPolicyBuilder( AdmSearchResult searchResult) : base( searchResult) {
			if( searchResult.Properties.Contains( "msExchUMMailboxPolicyDialPlanLink")) {
				// The link attribute holds a full DN, and only the value of its leaf RDN is kept.
				// For example, a DN beginning "CN=Main," yields "Main".
				DN dn = new DN(( string) searchResult.Properties[ "msExchUMMailboxPolicyDialPlanLink"].Value);
				dialPlanName = dn.Leaf.Value;
			}

			if( searchResult.Properties.Contains( "msExchUMPinPolicyMinPasswordLength")) {
				minPinLength = ( int) searchResult.Properties[ "msExchUMPinPolicyMinPasswordLength"].Value;
			}
		}
		
		public UMMailboxPolicyBuilder( UMMailboxPolicyPropertySet propertySet) : base( propertySet) {
			// Both values are copied without checks, so a null dial plan name means the built
			// policy gets no dial plan.
			dialPlanName = propertySet.UMDialPlan;
			minPinLength = propertySet.MinPinLength;
		}

		public override MailboxPolicy BuildObject( ExchangeOrganization exchangeOrganization) {
			return new UMMailboxPolicy( this, exchangeOrganization);
		}

		public string DialPlanName {
			get {
				return dialPlanName;
			}

			set {
				dialPlanName = value;
			}
		}

		public int? MinPinLength {
			get {
				return minPinLength;
			}

			set {
				minPinLength = value;
			}
		}
	}
}
