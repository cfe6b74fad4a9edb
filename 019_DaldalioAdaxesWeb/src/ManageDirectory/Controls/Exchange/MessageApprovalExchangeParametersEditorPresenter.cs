/*
 * Edits message moderation, part of a recipient's mail flow settings. The editor has an enable
 * check box, moderator and bypass lists, and a notification type. ConfigureVisibility shows or
 * hides the three detail panels from configuration. ApplyAccessControlRestrictions records
 * separately, for each part, whether it may be changed. LoadFromParametersCore always fills all
 * four parts. SaveToParametersCore writes a detail part back only when moderation is checked, its
 * panel is visible, and changing it is allowed.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	internal class MessageApprovalExchangeParametersEditorPresenter : ExchangeParametersEditorPresenter
	{
		/// <summary>
		/// The view contract has two kinds of flags. The ...Enabled flags follow the moderation
		/// state. The ...ModificationEnabled flags follow the user's permissions.
		/// </summary>
		public new interface _IMessageApprovalExchangeParametersEditor : IExchangeParametersEditor
		{
			ICheckBox ModerationCheckBox { get; }

			IPanel ModeratorsPanel { get; }

			IPanel BypassModerationPanel { get; }

			IPanel NotificationPanel { get; }

			/// <summary>
			/// Switched on and off together with the moderator lists by FillModeration.
			/// </summary>
			bool NotificationEnabled { get; set; }
			ISelectDirectoryObjectListBox ModeratorsListBox { get; }

			ISelectDirectoryObjectListBox BypassModerationListBox { get; }

			ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM Notification { get; set; }

			/// <summary>
			/// Holds the SET_MODERATED_BY permission. SaveToParametersCore checks it before writing
			/// moderators.
			/// </summary>
			bool ModerationModificationEnabled { get; set; }

			bool BypassModerationModificationEnabled { get; set; }

			bool NotificationModificationEnabled { get; set; }
		}

		public MessageApprovalExchangeParametersEditorPresenter(MessageApprovalExchangeParametersEditorPresenter._IMessageApprovalExchangeParametersEditor view) : base(view)
		{
		}

		protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
		{
			// A null parameters object is ignored silently here, whereas LoadFromParametersCore
			// throws on null.
			if (parameters == null) return;

			IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;
			IAdmExchangeMessageModeration msgModerationSettings = mailFlowSettings.MessageModeration;

			// ModerationEnabled is written from the check box on every save.
			if (View.ModerationCheckBox.Checked)
			{
				msgModerationSettings.ModerationEnabled = true;

				// The collection is read from the settings, filled by the list box, then assigned
				// back. Assigning it back is what stores the modifications.
				if (View.ModeratorsPanel.Visible && View.ModerationModificationEnabled)
				{
					IAdmObjectReferenceModificationCollection moderators = msgModerationSettings.ModeratedBy;
					View.ModeratorsListBox.SaveItems(moderators);
					msgModerationSettings.ModeratedBy = moderators;
				}

				if (View.BypassModerationPanel.Visible && View.BypassModerationModificationEnabled)
				{
					IAdmObjectReferenceModificationCollection bypassForWhom
						= msgModerationSettings.BypassModerationFrom;
					View.BypassModerationListBox.SaveItems(bypassForWhom);
					msgModerationSettings.BypassModerationFrom = bypassForWhom;
				}

				// The notification type is saved under the same panel-and-permission rule as the
				// two lists.
				if (View.NotificationPanel.Visible && View.NotificationModificationEnabled)
					msgModerationSettings.SendModerationNotificationType = View.Notification;
			}
			else
			{
				// When moderation is unchecked, only the flag is cleared. Moderators, bypass
				// entries and the notification type are left as they were.
				msgModerationSettings.ModerationEnabled = false;
			}
		}

		protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement,
	  MailParametersInfo mailParamsInfo)
		{
			if (configurationElement == null)
				throw new ArgumentNullException("configurationElement");

			if (mailParamsInfo == null)
				throw new ArgumentNullException("mailParamsInfo");

			base.ConfigureVisibility(configurationElement, mailParamsInfo);

			ExchangePropertyMessageApprovalElement msgApprovalConfig
				= configurationElement.MessageApproval;

			// These are configuration flags only. Permissions are applied separately, through the
			// ModificationEnabled flags.
			View.ModeratorsPanel.Visible = msgApprovalConfig.ModeratorsEnabled;
			View.BypassModerationPanel.Visible = msgApprovalConfig.DontRequireMsgApprovalEnabled;
			View.NotificationPanel.Visible = msgApprovalConfig.NotificationsEnabled;
		}


		protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			if (allowedOperations == null)
				throw new ArgumentNullException("allowedOperations");

			base.ApplyAccessControlRestrictions(allowedOperations);

			// The check box itself is disabled when SET_MODERATION_ENABLED is missing.
			View.ModerationCheckBox.Enabled =
				allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MODERATION_ENABLED);
			View.ModerationModificationEnabled =
				allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MODERATED_BY);
			View.BypassModerationModificationEnabled =
				allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_BYPASS_MODERATION_FROM);
			View.NotificationModificationEnabled =
				allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_SEND_MODERATION_NOTIFICATION_TYPE);
		}

		protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			IAdmExchangeMailFlowSettings mailFlowSettings = parameters.MailFlowSettings;
			IAdmExchangeMessageModeration msgModerationSettings = mailFlowSettings.MessageModeration;

			// FillModeration runs first, to set the enabled state. The lists and notification are
			// filled regardless of that state, so their values are in place if the user turns
			// moderation on.
			FillModeration(msgModerationSettings);

			FillModeratorsListBox(msgModerationSettings);

			FillBypassModerationListBox(msgModerationSettings);

			FillNotification(msgModerationSettings);
		}

		protected new _IMessageApprovalExchangeParametersEditor View
		{
			get { return (_IMessageApprovalExchangeParametersEditor) base.View; }
		}

		private void FillModeration(IAdmExchangeMessageModeration msgModerationSettings)
		{
			// The check box, both lists and notification are switched together. For example,
			// moderation off gives an unchecked box and disables the lists and notification.
			if (msgModerationSettings.ModerationEnabled)
			{
				View.ModerationCheckBox.Checked = true;

				View.ModeratorsListBox.Enabled = true;
				View.BypassModerationListBox.Enabled = true;
				View.NotificationEnabled = true;
			}
			else
			{
				View.ModerationCheckBox.Checked = false;

				View.ModeratorsListBox.Enabled = false;
				View.BypassModerationListBox.Enabled = false;
				View.NotificationEnabled = false;
			}
		}

		private void FillModeratorsListBox(IAdmExchangeMessageModeration msgModerationSettings)
		{
			// Converts the ModeratedBy collection into an array of directory object references,
			// which the list box loads.
			DirectoryObjectReference[] moderators
				= DirectoryObjectReference.GetDirectoryObjectReferences(msgModerationSettings.ModeratedBy);
			View.ModeratorsListBox.LoadItems(moderators);
		}

		private void FillBypassModerationListBox(IAdmExchangeMessageModeration msgModerationSettings)
		{
			DirectoryObjectReference[] bypassForWhom
				= DirectoryObjectReference.GetDirectoryObjectReferences(msgModerationSettings.BypassModerationFrom);
			View.BypassModerationListBox.LoadItems(bypassForWhom);
		}

		private void FillNotification(IAdmExchangeMessageModeration msgModerationSettings)
		{
			View.Notification = msgModerationSettings.SendModerationNotificationType;
		}
	}
}
