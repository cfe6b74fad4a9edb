using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a web-control allowing to view and edit Delivery Restrictions parameters.
	/// </summary>
	public interface IDeliveryRestrictionsEditor : IPanel, IWebControl
	{
		/// <summary>
		/// Specifies sections that should be visible according to the configuration element.
		/// </summary>
		/// <param name="deliveryManagementElement">An <c>ExchangePropertyDeliveryManagementElement</c> object that
		/// represents a configuration element with settings of the Delivery Restrictions exchange property.</param>
		void ConfigVisibility(ExchangePropertyDeliveryManagementElement deliveryManagementElement);

		/// <summary>
		/// Specifies sections that user has permission to modify.
		/// </summary>
		/// <param name="allowToEditParameters">A collection of parameters that user has permission to modify.</param>
		void ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters);

		/// <summary>
		/// Apply Exchange Version restrictions of user controls
		/// </summary>
		/// <param name="exchangeVersion">Exchange version restrictions</param>
		void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion);

		/// <summary>
		/// Displays Delivery Restrictions exchange parameters, represented by <c>deliveryRestrictions</c>.
		/// </summary>
		/// <param name="deliveryRestrictions">An <c>IAdmExchangeMessageDeliveryRestrictions</c>
		/// object that represents Delivery Restrictions exchange parameters.</param>
		void DisplayParameters(IAdmExchangeMessageDeliveryRestrictions deliveryRestrictions);

		/// <summary>
		/// Assigns the Delivery Restrictions parameters to the specified <c>deliveryRestrictions</c> object.
		/// </summary>
		/// <param name="deliveryRestrictions">An <c>IAdmExchangeMessageDeliveryRestrictions</c>
		/// object that represents Delivery Restrictions exchange parameters.</param>
		void SetParameters(IAdmExchangeMessageDeliveryRestrictions deliveryRestrictions);
	}
}
