/*
 * Connects the delivery-management part of an Exchange editor to a delivery restrictions
 * sub-editor. Each step gets either the message delivery restrictions through MailFlowSettings or
 * the DeliveryManagement configuration section, and hands it to the sub-editor. The sub-editor
 * does the actual display, visibility, permission and saving work, while this presenter only
 * routes the data and checks arguments.
 */
using System;
using System.Collections.Generic;


using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Presenter for <see cref="DeliveryManagementExchangeParametersEditorPresenter._IDeliveryManagementExchangeParametersEditor"/>.
	/// </summary>
	internal class DeliveryManagementExchangeParametersEditorPresenter : ExchangeParametersEditorPresenter
	{


		#region Construction

		public DeliveryManagementExchangeParametersEditorPresenter(_IDeliveryManagementExchangeParametersEditor view)
			: base(view)
		{ }

		#endregion


		#region Event handlers

		protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
		{
			// Null parameters save nothing and raise no error, whereas loading throws on null.
			if (parameters == null) { return; }

			IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;
			IAdmExchangeMessageDeliveryRestrictions restrictions = mailFlowSettings.MessageDeliveryRestrictions;

			// The sub-editor writes into the restrictions object reached through MailFlowSettings,
			// and nothing is assigned back to the parameters here.
			View.DeliveryManagementEditor.SetParameters(restrictions);
		}

		protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement, MailParametersInfo mailParamsInfo)
		{
			if (configurationElement == null) { throw new ArgumentNullException("configurationElement"); }
			if (mailParamsInfo == null) { throw new ArgumentNullException("mailParamsInfo"); }

			// The base visibility runs before the sub-editor receives its settings.
			base.ConfigureVisibility(configurationElement, mailParamsInfo);

			ExchangePropertyDeliveryManagementElement deliveryManagementSettings = configurationElement.DeliveryManagement;
			View.DeliveryManagementEditor.ConfigVisibility(deliveryManagementSettings);
		}

		protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			if (allowedOperations == null) { throw new ArgumentNullException("allowedOperations"); }

			base.ApplyAccessControlRestrictions(allowedOperations);

			// The sub-editor receives the whole allowed set and decides which of its restrictions
			// can be edited.
			View.DeliveryManagementEditor.ConfigEditPermission(allowedOperations);

		}


		protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
		{
			if (parameters == null) { throw new ArgumentNullException("parameters"); }
			
			IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;
			IAdmExchangeMessageDeliveryRestrictions restrictions = mailFlowSettings.MessageDeliveryRestrictions;
			View.DeliveryManagementEditor.DisplayParameters(restrictions);
		}

		#endregion


		#region Properties

		/// <summary>
		/// Gets the instance of <see cref="_IDeliveryManagementExchangeParametersEditor"/> interface used by this presenter.
		/// </summary>
		protected _IDeliveryManagementExchangeParametersEditor View
		{
			// The cast relies on the constructor accepting only this view interface.
			get { return (_IDeliveryManagementExchangeParametersEditor)base.View; }
		}

		#endregion


		/// <summary>
		/// Exposes elements of the View that are required for this Presenter.
		/// </summary>
		public interface _IDeliveryManagementExchangeParametersEditor : IExchangeParametersEditor
		{
			IDeliveryRestrictionsEditor DeliveryManagementEditor { get; }
		}

	}

}
