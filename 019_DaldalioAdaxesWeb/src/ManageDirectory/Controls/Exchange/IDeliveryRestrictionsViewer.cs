using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a web-control allowing to view Delivery Restrictions parameters.
	/// </summary>
	public interface IDeliveryRestrictionsViewer : IPanel, IWebControl
	{
		/// <summary>
		/// Applies configuration.
		/// </summary>
		void ConfigVisibility(ExchangePropertyDeliveryManagementElement deliveryManagementElement);

		/// <summary>
		/// Displays Delivery Restrictions exchange parameters, represented by <c>deliveryRestrictions</c>.
		/// </summary>
		/// <param name="deliveryRestrictions">An <c>IAdmExchangeMessageDeliveryRestrictions</c>
		/// object that represents Delivery Restrictions exchange parameters</param>
		void DisplayParameters(IAdmExchangeMessageDeliveryRestrictions deliveryRestrictions);
	}
}
