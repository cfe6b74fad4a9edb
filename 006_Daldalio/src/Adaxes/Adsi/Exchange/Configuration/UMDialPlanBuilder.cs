/*
 * Gathers dial plan settings from a search result or a PowerShell property set, or starts empty
 * from a DN, and turns them into a UMDialPlan for a given organization. The generic BuildObject
 * override casts its parent to ExchangeOrganization and forwards to the typed overload. Any parent
 * that is not an organization therefore makes the cast throw InvalidCastException. Settings the
 * source lacks stay at zero, null or the enum's zero value.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.Configuration {
	using System;

	using Ldap;
	using Interop.Adsi.Exchange;
	using Search;
	using PowerShellApi.Commands;

	internal class UMDialPlanBuilder : ExchangeConfigurationObjectBuilder  {
		private int numberOfDigitsInExtension;
		private string phoneContext;
		private ADM_UM_VOIP_SECURITY_TYPE_ENUM voIPSecurity;
		private ADM_UM_URI_TYPE_ENUM uriType;

		public UMDialPlanBuilder( AdmSearchResult searchResult) : base( searchResult) {
			if( searchResult.Properties.Contains( "msExchUMNumberingPlanDigits")) {
				// Each integer attribute is unboxed with a direct cast, so a stored value of any
				// other boxed type would throw InvalidCastException here.
				numberOfDigitsInExtension = ( int) searchResult.Properties[ "msExchUMNumberingPlanDigits"].Value;
			}

			if( searchResult.Properties.Contains( "msExchUMPhoneContext")) {
				phoneContext = ( string) searchResult.Properties[ "msExchUMPhoneContext"].Value;
			}

			if( searchResult.Properties.Contains( "msExchUMDialPlanURIType")) {
				// The boxed value is unboxed to int first and then converted to the enum, the
				// reverse of the int cast UMDialPlan uses when writing it.
				uriType = ( ADM_UM_URI_TYPE_ENUM) (int) searchResult.Properties[ "msExchUMDialPlanURIType"].Value;
			}

			if( searchResult.Properties.Contains( "msExchUMDialPlanVoipSecurity")) {
				voIPSecurity = ( ADM_UM_VOIP_SECURITY_TYPE_ENUM) (int) searchResult.Properties[ "msExchUMDialPlanVoipSecurity"].Value;
			}
		}

		public UMDialPlanBuilder( UMDialPlanPropertySet propertySet) : base( propertySet) {
			// Only the digit count is guarded by HasValue, so a missing count leaves it at zero.
			if( propertySet.NumberOfDigitsInExtension.HasValue) {
				numberOfDigitsInExtension = propertySet.NumberOfDigitsInExtension.Value;
			}

			// PhoneContext is copied as is, so a null value leaves the context unset. UriType and
			// VoIPSecurity are converted by a plain cast from the property set's own types.
			phoneContext = propertySet.PhoneContext;
			uriType = (ADM_UM_URI_TYPE_ENUM)propertySet.UriType;
			voIPSecurity = (ADM_UM_VOIP_SECURITY_TYPE_ENUM)propertySet.VoIPSecurity;
		}

		internal UMDialPlanBuilder( DN dn) : base( dn) {
		}

		public override ExchangeConfigurationObject BuildObject( ExchangeConfigurationObject parentObject) {
			return BuildObject(( ExchangeOrganization) parentObject);
		}

		public int NumberOfDigitsInExtension {
			get {
				return numberOfDigitsInExtension;
			}

			set {
				numberOfDigitsInExtension = value;
			}
		}

		public string PhoneContext {
			get {
				return phoneContext;
			}

			set {
				phoneContext = value;
			}
		}

		public ADM_UM_VOIP_SECURITY_TYPE_ENUM VoIPSecurity {
			get {
				return voIPSecurity;
			}

			set {
				voIPSecurity = value;
			}
		}

		public ADM_UM_URI_TYPE_ENUM UriType {
			get {
				return uriType;
			}

			set {
				uriType = value;
			}
		}

		public UMDialPlan BuildObject( ExchangeOrganization exchangeOrganization) {
			return new UMDialPlan( this, exchangeOrganization);
		}
	}
}
