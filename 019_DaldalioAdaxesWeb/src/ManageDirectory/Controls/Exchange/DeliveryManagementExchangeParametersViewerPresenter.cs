/*
 * Shows the delivery restrictions of an Exchange recipient read-only by passing them to a viewer
 * control. LoadParameters first sets the control's visibility from the DeliveryManagement
 * configuration section. It then displays the restrictions taken from MailFlowSettings, so the
 * display step runs with the visibility already in place.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration.Exchange;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Presenter for <see cref="DeliveryManagementExchangeParametersViewerPresenter._IDeliveryManagementExchangeParametersViewer"/>.
	/// </summary>
	internal class DeliveryManagementExchangeParametersViewerPresenter : ExchangeParametersViewerPresenter<DeliveryManagementExchangeParametersViewerPresenter._IDeliveryManagementExchangeParametersViewer>
	{

		#region Construction

		public DeliveryManagementExchangeParametersViewerPresenter(_IDeliveryManagementExchangeParametersViewer view)
			: base(view)
		{
		}

		#endregion


		#region Actions


		public void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			// Null parameters throw before any change is made to the view.
			if (parameters == null) { throw new ArgumentNullException("parameters"); }
			
			ExchangePropertyDeliveryManagementElement deliveryManagementSettings = View.ConfigurationElement.DeliveryManagement;

			View.DeliveryRestrictions.ConfigVisibility(deliveryManagementSettings);

			IAdmExchangeMailFlowSettings mailFlow = parameters.MailFlowSettings;
			IAdmExchangeMessageDeliveryRestrictions restrictions = mailFlow.MessageDeliveryRestrictions;
			View.DeliveryRestrictions.DisplayParameters(restrictions);
		}
		#endregion


		#region Nested Types


		public interface _IDeliveryManagementExchangeParametersViewer : IExchangeParametersViewer
		{
			IDeliveryRestrictionsViewer DeliveryRestrictions { get; }
		}
		#endregion
	}

}
