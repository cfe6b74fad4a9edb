using System;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a web-control allowing to view and update Delivery Options Parameters.
	/// </summary>
	public interface IDeliveryOptionsEditor : IWebControl
	{
		/// <summary>
		/// Gets or sets the visibility for the "Deliver to" section.
		/// </summary>
		bool ForwardToVisible { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether the modification of the "Forwarding Address"
		///  section visibility is enabled.
		/// </summary>
		bool ForwardingAddressModificationEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether the modification of the "Forward to mailbox/address"
		///  option settings is enabled.
		/// </summary>
		bool ForwardToAddressAndMailboxModificationEnabled { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether the Recipient Limit panel is visible.
		/// </summary>
		bool RecipientLimitPanelVisible { get; set; }

		/// <summary>
		/// Gets or sets the value indicating whether the modification of the "Recipient Limit"
		/// section visibility is enabled.
		/// </summary>
		bool RecipientLimitModificationEnabled { get; set; }

		/// <summary>
		/// Displays the Delivery Options exchange parameters, represented by <c>deliveryOptions</c>.
		/// </summary>
		/// <param name="deliveryOptions">An <c>IAdmExchangeDeliveryOptions</c> object that
		/// represents Delivery Option exchange parameters.</param>
		void DisplayParameters(IAdmExchangeDeliveryOptions deliveryOptions);

		/// <summary>
		/// Assigns the Delivery Options parameters to the specified <c>deliveryOptions</c> object.
		/// </summary>
		/// <param name="deliveryOptions">An <c>IAdmExchangeDeliveryOptions</c> object that
		/// represents Delivery Option exchange parameters.</param>
		void SetParameters(IAdmExchangeDeliveryOptions deliveryOptions);

		/// <summary>
		/// Apply Exchange Version restrictions of user controls
		/// </summary>
		/// <param name="exchangeVersion">Exchange version restrictions</param>
		void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion);
	}
}
