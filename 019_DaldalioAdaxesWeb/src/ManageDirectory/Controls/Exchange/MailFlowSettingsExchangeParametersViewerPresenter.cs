/*
 * Shows a recipient's mail flow settings read-only, in two panels: message size restrictions and
 * delivery restrictions. LoadParameters first decides which panels are visible, using the
 * configuration element and the recipient type. It then reads only the restriction objects for the
 * panels that remain visible. Contacts can get both panels. Groups get only the size panel. Other
 * recipient types leave panel visibility unchanged.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	internal class MailFlowSettingsExchangeParametersViewerPresenter :
		ExchangeParametersViewerPresenter<MailFlowSettingsExchangeParametersViewerPresenter._IMailFlowSettingsExchangeParametersViewer>
	{
		public MailFlowSettingsExchangeParametersViewerPresenter(MailFlowSettingsExchangeParametersViewerPresenter._IMailFlowSettingsExchangeParametersViewer view) : base(view)
		{
		}

		public interface _IMailFlowSettingsExchangeParametersViewer : IExchangeParametersViewer
		{
			IPanel MessageSizeRestrictionPanel { get; }
			IMessageSizeRestrictionsViewer MessageSizeRestrictionsViewer { get; }

			IPanel DeliveryRestrictionsPanel { get; }
			IDeliveryRestrictionsViewer DeliveryRestrictions { get; }
		}

		/// <summary>
		/// Visibility must be set before the data is filled in, because the Visible checks below
		/// decide which sub-objects are read at all.
		/// </summary>
		public void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			// Comes from the view's configuration, not from the parameters, so it sets which
			// properties may be displayed.
			var mailFlowSettingsElement =
				View.ConfigurationElement.MailFlowSettings;

			IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;

			ConfigVisibility(mailFlowSettingsElement, parameters);

			if (View.MessageSizeRestrictionPanel.Visible)
			{
				IAdmExchangeMessageSizeRestrictions messageSizeRestrictions = mailFlowSettings.MessageSizeRestrictions;
				View.MessageSizeRestrictionsViewer.DisplayParameters(messageSizeRestrictions);
			}

			if (View.DeliveryRestrictionsPanel.Visible)
			{
				IAdmExchangeMessageDeliveryRestrictions messageDeliveryRestrictions
					= mailFlowSettings.MessageDeliveryRestrictions;
				View.DeliveryRestrictions.DisplayParameters(messageDeliveryRestrictions);
			}
		}

		private void ConfigVisibility(ExchangePropertyMailFlowSettingsElement mailFlowSettingsElement,
			IAdmExchangeMailParameters parameters)
		{
			ExchangePropertyMessageSizeRestrictionsElement messageSizeRestrictionsConfig
				= mailFlowSettingsElement.MessageSizeRestrictions;
			ExchangePropertyDeliveryManagementElement messageDeliveryRestrictionsConfig
				= mailFlowSettingsElement.MessageDeliveryRestrictions;

			if (parameters is IAdmExchangeMailContactParameters)
			{
				// Shown when either size limit is enabled and the server is not Exchange 2000. For
				// example, a contact on Exchange 2000 with both flags true still gets a hidden
				// panel.
				View.MessageSizeRestrictionPanel.Visible =
					(messageSizeRestrictionsConfig.MaxReceivingMessageSizeEnabled
					|| messageSizeRestrictionsConfig.MaxSendingMessageSizeEnabled)
					&& (parameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000);
				// The delivery panel depends only on the accept and reject flags. The viewer is
				// configured in any case, even when the panel ends up hidden.
				View.DeliveryRestrictionsPanel.Visible = messageDeliveryRestrictionsConfig.AcceptMessagesFromEnabled
					|| messageDeliveryRestrictionsConfig.RejectMessagesFromEnabled;
				View.DeliveryRestrictions.ConfigVisibility(messageDeliveryRestrictionsConfig);
			}

			// These are separate if statements, not an else branch. An object that implements both
			// interfaces is evaluated by both blocks, and the group result overwrites the size
			// panel's visibility.
			if (parameters is IAdmExchangeMailGroupParameters)
			{
				View.MessageSizeRestrictionPanel.Visible =
					(messageSizeRestrictionsConfig.MaxReceivingMessageSizeEnabled
					|| messageSizeRestrictionsConfig.MaxSendingMessageSizeEnabled)
					&& (parameters.ExchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000);
			}
		}
	}
}
