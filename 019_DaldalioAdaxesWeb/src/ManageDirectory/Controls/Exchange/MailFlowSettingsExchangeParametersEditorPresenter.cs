/*
 * Edits an Exchange recipient's mail flow settings by passing them to two sub-editors: one for
 * message size restrictions and one for delivery restrictions. ConfigureVisibility chooses which
 * sub-editors to show, based on the recipient kind and the configuration flags.
 * ApplyAccessControlRestrictions and ApplyExchangeVersionRestrictions narrow that choice further,
 * by permission and by server version. LoadFromParametersCore and SaveToParametersCore hand the
 * same two sub-objects of MailFlowSettings to the sub-editors, using DisplayParameters on load and
 * SetParameters on save. Each override calls its base first, so the settings shared with the base
 * editor are applied before the mail-flow-specific ones.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	internal class MailFlowSettingsExchangeParametersEditorPresenter :
		ExchangeParametersEditorPresenter
	{
		/// <summary>
		/// The view must implement the nested interface, because the View property below casts
		/// base.View to it.
		/// </summary>
		public MailFlowSettingsExchangeParametersEditorPresenter(MailFlowSettingsExchangeParametersEditorPresenter._IMailFlowSettingsExchangeParametersEditor view) : base(view)
		{
		}

		/// <summary>
		/// The view contract adds the two sub-editors that this presenter drives. It uses new
		/// because it replaces an interface member of the same name in the base presenter.
		/// </summary>
		public new interface _IMailFlowSettingsExchangeParametersEditor : IExchangeParametersEditor
		{
			IMessageSizeRestrictionsEditor MessageSizeRestrictionsEditor { get; }

			IDeliveryRestrictionsEditor DeliveryRestrictionsEditor { get; }
		}

		/// <summary>
		/// Hides base.View with a typed cast. The constructor accepts only this interface, so the
		/// cast succeeds as long as base.View is the object that was passed there.
		/// </summary>
		protected new _IMailFlowSettingsExchangeParametersEditor View
		{
			get { return (_IMailFlowSettingsExchangeParametersEditor)base.View; }
		}

		protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
		{
			// A null parameters object is ignored silently here, whereas LoadFromParametersCore
			// throws on null.
			if (parameters == null) return;

			IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;

			IAdmExchangeMessageSizeRestrictions messageSizeRestrictions = mailFlowSettings.MessageSizeRestrictions;
			// The restriction object is passed to the sub-editor, which writes into it. Nothing is
			// assigned back to mailFlowSettings afterwards.
			View.MessageSizeRestrictionsEditor.SetParameters(messageSizeRestrictions);

			IAdmExchangeMessageDeliveryRestrictions messageDeliveryRestrictions
				= mailFlowSettings.MessageDeliveryRestrictions;
			View.DeliveryRestrictionsEditor.SetParameters(messageDeliveryRestrictions);
		}

		protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement,
			MailParametersInfo mailParamsInfo)
		{
			if (configurationElement == null)
				throw new ArgumentNullException("configurationElement");

			if (mailParamsInfo == null)
				throw new ArgumentNullException("mailParamsInfo");

			// The base handles the shared parts first. Only the two mail flow sub-editors are
			// adjusted below.
			base.ConfigureVisibility(configurationElement, mailParamsInfo);

			ExchangePropertyMailFlowSettingsElement mailFlowSettingsConfig =
				configurationElement.MailFlowSettings;

			// The message size editor is touched only for mail-enabled contacts and groups. For
			// any other recipient kind, its visibility stays as it was before this call.
			if (mailParamsInfo.MailParameterType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT
				|| mailParamsInfo.MailParameterType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP)
			{
				ExchangePropertyMessageSizeRestrictionsElement messageSizeRestrictionsConfig =
					mailFlowSettingsConfig.MessageSizeRestrictions;
				// If neither size limit is enabled in the configuration, the whole editor is
				// hidden. For example, a group with both flags false gets Visible = false, and
				// ConfigVisibility is not called for it.
				if (messageSizeRestrictionsConfig.MaxReceivingMessageSizeEnabled
					|| messageSizeRestrictionsConfig.MaxSendingMessageSizeEnabled)
				{
					View.MessageSizeRestrictionsEditor.ConfigVisibility(messageSizeRestrictionsConfig);
				}
				else
				{
					View.MessageSizeRestrictionsEditor.Visible = false;
				}
			}
			// Delivery restrictions apply to contacts only. Every other kind, including groups,
			// gets the editor hidden.
			if (mailParamsInfo.MailParameterType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT)
			{
				// Visible is set to true explicitly, so that a previous call that hid the editor
				// does not carry over.
				View.DeliveryRestrictionsEditor.Visible = true;
				ExchangePropertyDeliveryManagementElement messageDeliveryRestrictionsConfig =
					mailFlowSettingsConfig.MessageDeliveryRestrictions;
				View.DeliveryRestrictionsEditor.ConfigVisibility(messageDeliveryRestrictionsConfig);
			}
			else
			{
				View.DeliveryRestrictionsEditor.Visible = false;
			}
		}

		protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			if (allowedOperations == null)
				throw new ArgumentNullException("allowedOperations");

			base.ApplyAccessControlRestrictions(allowedOperations);

			// Each sub-editor decides for itself which operations in the set let it edit.
			View.MessageSizeRestrictionsEditor.ConfigEditPermission(allowedOperations);
			View.DeliveryRestrictionsEditor.ConfigEditPermission(allowedOperations);
		}

		protected override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
		{
			base.ApplyExchangeVersionRestrictions(exchangeVersion);

			// Exchange 2000 never shows the message size editor, whatever the configuration
			// allowed in ConfigureVisibility.
			if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2000)
			{
				View.MessageSizeRestrictionsEditor.Visible = false;
			}
		}

		protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
		{
			// Unlike the save path, a null parameters object here is an error.
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;

			IAdmExchangeMessageSizeRestrictions messageSizeRestrictions = mailFlowSettings.MessageSizeRestrictions;
			View.MessageSizeRestrictionsEditor.DisplayParameters(messageSizeRestrictions);

			IAdmExchangeMessageDeliveryRestrictions messageDeliveryRestrictions
				= mailFlowSettings.MessageDeliveryRestrictions;
			View.DeliveryRestrictionsEditor.DisplayParameters(messageDeliveryRestrictions);
		}
	}
}
