/*
 * Holds a unified messaging dial plan built from a UMDialPlanBuilder and writes its settings back
 * out as search result properties. The constructor copies the builder's four values once, so later
 * changes to the builder do not reach an existing dial plan. BuildObjectReference starts from the
 * base reference and appends the dial plan attributes to its property list.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Configuration {
	using System;

	using Ldap;
	using Interop.Adsi.Exchange;
	using Search;
	using Interop.Adsi.Cache;

	internal class UMDialPlan : ExchangeConfigurationObject {
		private readonly ExchangeOrganization organization;
		private readonly int numberOfDigitsInExtension;
		private readonly string phoneContext;
		private readonly ADM_UM_VOIP_SECURITY_TYPE_ENUM voIPSecurity;
		private readonly ADM_UM_URI_TYPE_ENUM uriType;

		public UMDialPlan( UMDialPlanBuilder dialPlanBuilder, ExchangeOrganization organization) : base( dialPlanBuilder) {
			this.organization = organization;
			numberOfDigitsInExtension = dialPlanBuilder.NumberOfDigitsInExtension;
			phoneContext = dialPlanBuilder.PhoneContext;
			voIPSecurity = dialPlanBuilder.VoIPSecurity;
			uriType = dialPlanBuilder.UriType;
		}

		public override ExchangeOrganization Organization {
			get {
				return organization;
			}
		}

		/// <summary>
		/// Always adds the digit count, URI type and VoIP security, and adds the phone context only
		/// when it is non-empty. The enums are stored as their integer values under
		/// ADSTYPE_INTEGER, which matches how UMDialPlanBuilder casts them back from int.
		/// </summary>
		public override AdmObjectReference BuildObjectReference() {
			AdmObjectReference result = base.BuildObjectReference();

			result.SearchResult.Properties.Add(
				new AdmSearchResultProperty( "msExchUMNumberingPlanDigits",
					ADSTYPEENUM.ADSTYPE_INTEGER,
					new object[] { numberOfDigitsInExtension }));

			// A null or empty context produces no attribute at all, rather than an attribute
			// holding an empty string.
			if( !String.IsNullOrEmpty( phoneContext)) {
			
				result.SearchResult.Properties.Add(
					new AdmSearchResultProperty( "msExchUMPhoneContext",
						ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
						new object[] { phoneContext }));

			}

			result.SearchResult.Properties.Add(
				new AdmSearchResultProperty( "msExchUMDialPlanURIType",
					ADSTYPEENUM.ADSTYPE_INTEGER,
					new object[] { ( int) uriType }));

			result.SearchResult.Properties.Add(
				new AdmSearchResultProperty( "msExchUMDialPlanVoipSecurity",
					ADSTYPEENUM.ADSTYPE_INTEGER,
					new object[] { ( int) voIPSecurity }));

			return result;
		}

		public int NumberOfDigitsInExtension {
			get {
				return numberOfDigitsInExtension;
			}
		}

		public string PhoneContext {
			get {
				return phoneContext;
			}
		}

		public ADM_UM_VOIP_SECURITY_TYPE_ENUM VoIPSecurity {
			get {
				return voIPSecurity;
			}
		}

		public ADM_UM_URI_TYPE_ENUM UriType {
			get {
				return uriType;
			}
		}
	}
}
