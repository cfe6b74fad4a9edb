/*
 * Represents a unified messaging mailbox policy that resolves its dial plan by name within the
 * organization and adds dial plan and PIN settings to its directory reference. The constructor
 * looks the dial plan up once among the organization's dial plans, comparing names
 * case-insensitively. BuildObjectReference then copies the digit count, URI type and VoIP security
 * from that dial plan into the policy's own properties.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Configuration {
	using System;
	using System.Linq;

	using Ldap;
	using Interop.Adsi.Cache;
	using Interop.Adsi.Exchange;
	using Search;

	internal class UMMailboxPolicy : MailboxPolicy {
		private readonly UMDialPlan dialPlan;
		private readonly int? minPinLength;

		public UMMailboxPolicy( UMMailboxPolicyBuilder objectBuilder, ExchangeOrganization exchangeOrganization) : base( objectBuilder, exchangeOrganization) {
			// If there is no name, or the name matches no dial plan, dialPlan stays null and
			// BuildObjectReference writes none of the dial plan attributes. When several names
			// compare equal, for example "Main" and "MAIN", FirstOrDefault takes the first one.
			if( !String.IsNullOrEmpty( objectBuilder.DialPlanName)) {
				this.dialPlan = exchangeOrganization.GetUMDialPlans( true)
					.FirstOrDefault( dialPlan => StringComparer.OrdinalIgnoreCase.Equals(dialPlan.Name, objectBuilder.DialPlanName));
			}

			minPinLength = objectBuilder.MinPinLength;
		}

		public override AdmObjectReference BuildObjectReference() {
			AdmObjectReference result = base.BuildObjectReference();

			if( dialPlan != null) {
				// The link is written as the dial plan's DN string, which UMMailboxPolicyBuilder
				// later reduces back to a name through the leaf RDN.
				AdmSearchResultProperty property =
					new AdmSearchResultProperty( "msExchUMMailboxPolicyDialPlanLink",
						ADSTYPEENUM.ADSTYPE_DN_STRING,
						new object[] { dialPlan.DN.ToString() });

				result.SearchResult.Properties.Add( property);

				AdmSearchResultProperty numberOfDigitsProperty =
					new AdmSearchResultProperty( "msExchUMNumberingPlanDigits",
						ADSTYPEENUM.ADSTYPE_INTEGER,
						new object[] { dialPlan.NumberOfDigitsInExtension });

				result.SearchResult.Properties.Add( numberOfDigitsProperty);

				AdmSearchResultProperty uriTypeProperty =
					new AdmSearchResultProperty( "msExchUMDialPlanURIType",
						ADSTYPEENUM.ADSTYPE_INTEGER,
						new object[] { ( int) dialPlan.UriType });

				result.SearchResult.Properties.Add( uriTypeProperty);

				AdmSearchResultProperty voIPSecurityProperty =
					new AdmSearchResultProperty( "msExchUMDialPlanVoipSecurity",
						ADSTYPEENUM.ADSTYPE_INTEGER,
						new object[] { ( int) dialPlan.VoIPSecurity });

				result.SearchResult.Properties.Add( voIPSecurityProperty);
			}

			// This is written only when the builder supplied a length, so an unset length adds no
			// attribute rather than a null value.
			if( minPinLength.HasValue) {
				AdmSearchResultProperty property =
					new AdmSearchResultProperty( "msExchUMPinPolicyMinPasswordLength",
						ADSTYPEENUM.ADSTYPE_INTEGER,
						new object[] { minPinLength });

				result.SearchResult.Properties.Add( property);
			}

			return result;
		}

		#region Properties
		public UMDialPlan DialPlan {
			get {
				return dialPlan;
			}
		}

		public int? MinPinLength {
			get {
				return minPinLength;
			}
		}
		#endregion
	}
}
