using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a control of <c>IAdmExchangeMailboxFeatureCollection</c>.
	/// </summary>
	public interface IMailboxFeaturesEditor
	{
		/// <summary>
		/// Specifies sections that should be visible according to Exchange server version
		/// </summary>
		/// <param name="exchangeVersion">An <c>ADM_EXCHANGE_VERSION</c> enumeration that represents
		/// exchange server version.</param>
		/// <param name="configElement">An <c>ExchangePropertyFeaturesSettingsElement</c> that represents
		/// configuration element with user interface settings of the <c>MailboxFeatures</c>
		/// exchange property.</param>
		void ConfigVisibility(ADM_EXCHANGE_VERSION exchangeVersion, ExchangePropertyFeaturesSettingsElement configElement);

		/// <summary>
		/// Specifies sections that user has permission to modify.
		/// </summary>
		/// <param name="allowedOperations">An <c>ADM_EXCHANGEOPS_ENUM</c> enumeration, which specify what operations
		/// are available for <c>IAdmExchangeMailboxFeatureCollection</c> property.</param>
		void ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations);

		/// <summary>
		/// Displays the <c>IAdmExchangeMailboxFeatureCollection</c> exchange parameter, represented
		/// by <c>mailboxFeatures</c>.
		/// </summary>
		/// <param name="mailboxFeatures">An <c>IAdmExchangeMailboxFeatureCollection</c> object.</param>
		void DisplayParameters(IAdmExchangeMailboxFeatureCollection mailboxFeatures);

		/// <summary>
		/// Assigns <c>IAdmExchangeMailboxFeatureCollection</c> parameter to the specified
		///  <c>IAdmExchangeMailboxFeatureCollection</c> object
		/// </summary>
		/// <param name="mailboxFeatures">An <c>IAdmExchangeMailboxFeatureCollection</c> object
		/// that represents exchange features.</param>
		void SetParameters(IAdmExchangeMailboxFeatureCollection mailboxFeatures);
	}
}
